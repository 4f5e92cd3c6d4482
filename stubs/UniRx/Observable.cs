// Stand-in for UniRx's Observable factories and operators that the game uses (Create,
// ReturnUnit, Where, Take, Timeout) and the Subscribe overloads taking actions. Timeout counts
// the engine's simulated time, checked once a frame.
using System;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
	public static class Observable
	{
		/// <summary>
		/// Runs <paramref name="subscribe"/> for each subscriber. When the subscriber is told the
		/// stream ended (completed or failed), the subscription it returned is disposed.
		/// </summary>
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return new AnonymousObservable<T>(subscribe);
		}

		public static IObservable<Unit> ReturnUnit()
		{
			return Create<Unit>(observer =>
			{
				observer.OnNext(Unit.Default);
				observer.OnCompleted();
				return Disposable.Empty;
			});
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(observer => source.Subscribe(new AnonymousObserver<T>(value =>
			{
				bool pass;
				try
				{
					pass = predicate(value);
				}
				catch (Exception e)
				{
					observer.OnError(e);
					return;
				}
				if (pass) observer.OnNext(value);
			}, observer.OnError, observer.OnCompleted)));
		}

		public static IObservable<T> Take<T>(this IObservable<T> source, int count)
		{
			if (count < 0) throw new ArgumentOutOfRangeException("count");
			return Create<T>(observer =>
			{
				int left = count;
				if (left == 0)
				{
					observer.OnCompleted();
					return Disposable.Empty;
				}
				return source.Subscribe(new AnonymousObserver<T>(value =>
				{
					if (left <= 0) return;
					left--;
					observer.OnNext(value);
					if (left == 0) observer.OnCompleted();
				}, observer.OnError, observer.OnCompleted));
			});
		}

		/// <summary>
		/// Fails with a TimeoutException when no value arrives within <paramref name="dueTime"/> of
		/// subscribing or of the previous value, in simulated time.
		/// </summary>
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(observer =>
			{
				bool done = false;
				double deadline = Time.time + dueTime.TotalSeconds;
				FrameTicker.Add(() =>
				{
					if (done) return true;
					if (Time.time < deadline) return false;
					done = true;
					observer.OnError(new TimeoutException());
					return true;
				});
				IDisposable upstream = source.Subscribe(new AnonymousObserver<T>(value =>
				{
					if (done) return;
					deadline = Time.time + dueTime.TotalSeconds;
					observer.OnNext(value);
				}, e =>
				{
					if (done) return;
					done = true;
					observer.OnError(e);
				}, () =>
				{
					if (done) return;
					done = true;
					observer.OnCompleted();
				}));
				return Disposable.Create(() =>
				{
					done = true;
					upstream.Dispose();
				});
			});
		}
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, null, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, null));
		}
	}

	internal sealed class AnonymousObservable<T> : IObservable<T>
	{
		private readonly Func<IObserver<T>, IDisposable> subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var subscription = new SingleAssignmentDisposable();
			var detaching = new AnonymousObserver<T>(observer.OnNext, e =>
			{
				try
				{
					observer.OnError(e);
				}
				finally
				{
					subscription.Dispose();
				}
			}, () =>
			{
				try
				{
					observer.OnCompleted();
				}
				finally
				{
					subscription.Dispose();
				}
			});
			subscription.Inner = subscribe(detaching) ?? Disposable.Empty;
			return subscription;
		}
	}

	/// <summary>
	/// Calls the given actions; after the end of the stream it ignores anything further. With no
	/// error action an error is thrown on, as UniRx does.
	/// </summary>
	internal sealed class AnonymousObserver<T> : IObserver<T>
	{
		private readonly Action<T> onNext;
		private readonly Action<Exception> onError;
		private readonly Action onCompleted;
		private bool stopped;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			this.onNext = onNext;
			this.onError = onError;
			this.onCompleted = onCompleted;
		}

		public void OnNext(T value)
		{
			if (!stopped && onNext != null) onNext(value);
		}

		public void OnError(Exception error)
		{
			if (stopped) return;
			stopped = true;
			if (onError == null) ExceptionDispatchInfo.Capture(error).Throw();
			onError(error);
		}

		public void OnCompleted()
		{
			if (stopped) return;
			stopped = true;
			if (onCompleted != null) onCompleted();
		}
	}
}
