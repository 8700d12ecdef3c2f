// Stand-in for UniRx (outside code): NextFrame and Subscribe, run in the engine's frame loop.
using System;
using UnityEngine;

namespace UniRx
{
	/// <summary>The "no value" value.</summary>
	public struct Unit : IEquatable<Unit>
	{
		public static Unit Default { get { return default(Unit); } }
		public bool Equals(Unit other) { return true; }
		public override bool Equals(object obj) { return obj is Unit; }
		public override int GetHashCode() { return 0; }
		public override string ToString() { return "()"; }
	}

	public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

	public static class Observable
	{
		/// <summary>One Unit on the next frame, then completion.</summary>
		public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) { return new NextFrameObservable(); }
	}

	/// <summary>A cold observable: each subscription gets its Unit in the next frame's Update (the engine
	/// stand-in's Deferred, which logs an exception of the callback), unless disposed before.</summary>
	sealed class NextFrameObservable : IObservable<Unit>
	{
		sealed class Subscription : IDisposable
		{
			public bool disposed;
			public void Dispose() { disposed = true; }
		}

		public IDisposable Subscribe(IObserver<Unit> observer)
		{
			var subscription = new Subscription();
			Deferred.Post(() =>
			{
				if (subscription.disposed) return;
				observer.OnNext(Unit.Default);
				if (!subscription.disposed) observer.OnCompleted();
			});
			return subscription;
		}
	}

	sealed class Observer<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		public Observer(Action<T> onNext) { this.onNext = onNext; }
		public void OnNext(T value) { onNext?.Invoke(value); }
		public void OnError(Exception error) { Debug.LogException(error); }
		public void OnCompleted() { }
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) { return source.Subscribe(new Observer<T>(onNext)); }
	}
}
