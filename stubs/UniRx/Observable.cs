// Stand-in for UniRx (outside code): NextFrame and Subscribe, run in the engine's frame loop.
using System;
using System.Collections.Generic;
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
		/// <summary>One Unit on the next frame (frameCount + 1), then completion.</summary>
		public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) { return new Scheduled(() => Time.frameCount + 1); }
	}

	/// <summary>A cold observable timed by frames (one Unit at firstFrame, then completion); each
	/// subscription gets its own schedule on the runner.</summary>
	sealed class Scheduled : IObservable<Unit>
	{
		readonly Func<int> firstFrame;
		public Scheduled(Func<int> firstFrame) { this.firstFrame = firstFrame; }

		public IDisposable Subscribe(IObserver<Unit> observer)
		{
			var item = new Runner.Item { observer = () => observer.OnNext(Unit.Default), completed = observer.OnCompleted, error = observer.OnError, frame = firstFrame() };
			Runner.Add(item);
			return item;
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

	/// <summary>The hidden behaviour (object "UniRx") whose Update fires what is due; made on first use.</summary>
	sealed class Runner : MonoBehaviour
	{
		internal sealed class Item : IDisposable
		{
			public Action observer;
			public Action completed;
			public Action<Exception> error;
			public bool disposed;
			public int frame;
			public void Dispose() { disposed = true; }
		}

		static Runner instance;
		static readonly List<Item> items = new List<Item>();

		static void Ensure()
		{
			if (instance) return;
			items.Clear();
			var go = new GameObject("UniRx") { hideFlags = HideFlags.HideAndDontSave };
			instance = go.AddComponent<Runner>();
		}
		internal static void Add(Item item) { Ensure(); items.Add(item); }

		void Update()
		{
			foreach (var item in items.ToArray())
			{
				if (item.disposed) { items.Remove(item); continue; }
				if (Time.frameCount < item.frame) continue;
				items.Remove(item);
				try
				{
					item.observer();
					if (!item.disposed) item.completed?.Invoke();
				}
				catch (Exception e)
				{
					if (item.error != null) item.error(e); else Debug.LogException(e);
				}
			}
		}
		void OnDestroy() { if (instance == this) { instance = null; items.Clear(); } }
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) { return source.Subscribe(new Observer<T>(onNext)); }
	}
}
