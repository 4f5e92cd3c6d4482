// Stand-in for UniRx's MessageBroker: Publish<T> delivers a message to every live Receive<T>
// subscription of the same type. Forgets its subscribers when the engine is reset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public class MessageBroker
	{
		public static readonly MessageBroker Default = new MessageBroker();

		private readonly Dictionary<Type, object> subjects = new Dictionary<Type, object>();

		static MessageBroker()
		{
			Engine.Resetting += Default.subjects.Clear;
		}

		public void Publish<T>(T message)
		{
			object subject;
			if (subjects.TryGetValue(typeof(T), out subject)) ((Subject<T>)subject).OnNext(message);
		}

		public IObservable<T> Receive<T>()
		{
			object subject;
			if (!subjects.TryGetValue(typeof(T), out subject)) subjects[typeof(T)] = subject = new Subject<T>();
			return (IObservable<T>)subject;
		}
	}
}
