// Stand-in for UniRx's Subject<T> and ReplaySubject<T>: observers really receive what is pushed,
// a finished subject tells later subscribers that it finished, and disposing a subscription
// unsubscribes. A ReplaySubject also hands later subscribers the values pushed before.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public class Subject<T> : IObserver<T>, IObservable<T>
	{
		private readonly List<IObserver<T>> observers = new List<IObserver<T>>();
		private bool completed;
		private Exception error;

		protected bool IsStopped { get { return completed || error != null; } }

		public virtual void OnNext(T value)
		{
			if (IsStopped) return;
			foreach (IObserver<T> o in observers.ToArray()) o.OnNext(value);
		}

		public void OnError(Exception error)
		{
			if (IsStopped) return;
			this.error = error ?? throw new ArgumentNullException("error");
			IObserver<T>[] all = observers.ToArray();
			observers.Clear();
			foreach (IObserver<T> o in all) o.OnError(error);
		}

		public void OnCompleted()
		{
			if (IsStopped) return;
			completed = true;
			IObserver<T>[] all = observers.ToArray();
			observers.Clear();
			foreach (IObserver<T> o in all) o.OnCompleted();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (observer == null) throw new ArgumentNullException("observer");
			Replay(observer);
			if (error != null)
			{
				observer.OnError(error);
				return Disposable.Empty;
			}
			if (completed)
			{
				observer.OnCompleted();
				return Disposable.Empty;
			}
			observers.Add(observer);
			return Disposable.Create(() => observers.Remove(observer));
		}

		/// <summary>Hands a new subscriber what it should see before live values (nothing here).</summary>
		protected virtual void Replay(IObserver<T> observer) { }
	}

	public class ReplaySubject<T> : Subject<T>
	{
		private readonly int bufferSize;
		private readonly List<T> buffer = new List<T>();

		public ReplaySubject() : this(int.MaxValue) { }

		public ReplaySubject(int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize");
			this.bufferSize = bufferSize;
		}

		public override void OnNext(T value)
		{
			if (IsStopped) return;
			buffer.Add(value);
			if (buffer.Count > bufferSize) buffer.RemoveAt(0);
			base.OnNext(value);
		}

		protected override void Replay(IObserver<T> observer)
		{
			foreach (T value in buffer.ToArray()) observer.OnNext(value);
		}
	}
}
