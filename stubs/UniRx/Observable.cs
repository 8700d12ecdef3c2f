// Stand-in for UniRx (outside code): NextFrame, Timer, TimerFrame, EveryUpdate, Subscribe, AddTo and disposables, run in the engine's frame loop.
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
		public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) { return new Scheduled(() => Time.frameCount + 1, -1, 0f, -1f); }
		/// <summary>One long (0) <paramref name="dueTimeFrameCount"/> frames later, then completion.</summary>
		public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return new Scheduled(() => Time.frameCount + Math.Max(dueTimeFrameCount, 0), -1, 0f, -1f);
		}
		/// <summary>0 once <paramref name="dueTime"/> of game time (Time.time) has passed, then completion.</summary>
		public static IObservable<long> Timer(TimeSpan dueTime) { return new Scheduled(null, -1, (float)dueTime.TotalSeconds, -1f); }
		/// <summary>0 after <paramref name="dueTime"/>, then 1, 2, ... every <paramref name="period"/>.</summary>
		public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) { return new Scheduled(null, -1, (float)dueTime.TotalSeconds, (float)period.TotalSeconds); }
		public static IObservable<long> Interval(TimeSpan period) { return Timer(period, period); }
		/// <summary>0, 1, 2, ... once every frame from the next frame on.</summary>
		public static IObservable<long> EveryUpdate() { return new Scheduled(() => Time.frameCount + 1, 1, 0f, -1f); }
	}

	/// <summary>A cold observable timed by frames (firstFrame, then every frameStep) or by game time
	/// (dueTime, then every period); each subscription gets its own schedule on the runner.</summary>
	sealed class Scheduled : IObservable<long>, IObservable<Unit>
	{
		readonly Func<int> firstFrame;
		readonly int frameStep;
		readonly float dueTime, period;
		public Scheduled(Func<int> firstFrame, int frameStep, float dueTime, float period) { this.firstFrame = firstFrame; this.frameStep = frameStep; this.dueTime = dueTime; this.period = period; }

		IDisposable Schedule(Action<long> onNext, Action<Exception> onError, Action onCompleted)
		{
			var item = new Runner.Item { observer = onNext, completed = onCompleted, error = onError, frameStep = frameStep, period = period };
			if (firstFrame != null) { item.byFrame = true; item.frame = firstFrame(); }
			else item.time = Time.time + dueTime;
			Runner.Add(item);
			return item;
		}
		public IDisposable Subscribe(IObserver<long> observer) { return Schedule(observer.OnNext, observer.OnError, observer.OnCompleted); }
		public IDisposable Subscribe(IObserver<Unit> observer) { return Schedule(_ => observer.OnNext(Unit.Default), observer.OnError, observer.OnCompleted); }
	}

	sealed class Observer<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;
		public Observer(Action<T> onNext, Action<Exception> onError, Action onCompleted) { this.onNext = onNext; this.onError = onError; this.onCompleted = onCompleted; }
		public void OnNext(T value) { onNext?.Invoke(value); }
		public void OnError(Exception error) { if (onError != null) onError(error); else Debug.LogException(error); }
		public void OnCompleted() { onCompleted?.Invoke(); }
	}

	/// <summary>The hidden behaviour (object "UniRx") whose Update fires what is due; made on first use.</summary>
	sealed class Runner : MonoBehaviour
	{
		internal sealed class Item : IDisposable
		{
			public Action<long> observer;
			public Action completed;
			public Action<Exception> error;
			public bool byFrame, disposed;
			public int frame, frameStep;
			public float time, period;
			public long count;
			public void Dispose() { disposed = true; }
		}

		static Runner instance;
		static readonly List<Item> items = new List<Item>();
		static readonly List<(GameObject owner, IDisposable d)> owned = new List<(GameObject, IDisposable)>();

		static void Ensure()
		{
			if (instance) return;
			items.Clear();
			owned.Clear();
			var go = new GameObject("UniRx") { hideFlags = HideFlags.HideAndDontSave };
			instance = go.AddComponent<Runner>();
		}
		internal static void Add(Item item) { Ensure(); items.Add(item); }
		internal static void Own(GameObject owner, IDisposable d) { Ensure(); owned.Add((owner, d)); }

		void Update()
		{
			foreach (var o in owned.ToArray())
				if (!o.owner) { owned.Remove(o); o.d.Dispose(); }
			foreach (var item in items.ToArray())
			{
				if (item.disposed) { items.Remove(item); continue; }
				bool due = item.byFrame ? Time.frameCount >= item.frame : Time.time >= item.time;
				if (!due) continue;
				bool repeat = item.byFrame ? item.frameStep > 0 : item.period >= 0;
				if (repeat) { if (item.byFrame) item.frame = Time.frameCount + item.frameStep; else item.time += Math.Max(item.period, 1e-6f); }
				else items.Remove(item);
				try
				{
					item.observer(item.count++);
					if (!repeat && !item.disposed) item.completed?.Invoke();
				}
				catch (Exception e)
				{
					items.Remove(item);
					if (item.error != null) item.error(e); else Debug.LogException(e);
				}
			}
		}
		void OnDestroy() { if (instance == this) { instance = null; items.Clear(); owned.Clear(); } }
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source) { return source.Subscribe(new Observer<T>(null, null, null)); }
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) { return source.Subscribe(new Observer<T>(onNext, null, null)); }
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) { return source.Subscribe(new Observer<T>(onNext, onError, null)); }
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) { return source.Subscribe(new Observer<T>(onNext, null, onCompleted)); }
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) { return source.Subscribe(new Observer<T>(onNext, onError, onCompleted)); }
	}

	public static class DisposableExtensions
	{
		/// <summary>Disposes <paramref name="disposable"/> once <paramref name="gameObject"/> is destroyed.</summary>
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (!gameObject) { disposable.Dispose(); return disposable; }
			Runner.Own(gameObject, disposable);
			return disposable;
		}
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable { return AddTo(disposable, component ? component.gameObject : null); }
		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable { container.Add(disposable); return disposable; }
	}

	public static class Disposable
	{
		public static readonly IDisposable Empty = new Action(() => { }).AsDisposable();
		public static IDisposable Create(Action dispose) { return dispose.AsDisposable(); }
		static IDisposable AsDisposable(this Action a) { return new ActionDisposable(a); }
		sealed class ActionDisposable : IDisposable
		{
			Action a;
			public ActionDisposable(Action a) { this.a = a; }
			public void Dispose() { var x = a; a = null; x?.Invoke(); }
		}
	}

	public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
	{
		readonly List<IDisposable> list = new List<IDisposable>();
		public bool IsDisposed { get; private set; }
		public int Count { get { return list.Count; } }
		public bool IsReadOnly { get { return false; } }
		public void Add(IDisposable item) { if (IsDisposed) item.Dispose(); else list.Add(item); }
		public bool Remove(IDisposable item) { if (!list.Remove(item)) return false; item.Dispose(); return true; }
		public void Clear() { var a = list.ToArray(); list.Clear(); foreach (var d in a) d.Dispose(); }
		public bool Contains(IDisposable item) { return list.Contains(item); }
		public void CopyTo(IDisposable[] array, int arrayIndex) { list.CopyTo(array, arrayIndex); }
		public IEnumerator<IDisposable> GetEnumerator() { return list.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
		public void Dispose() { IsDisposed = true; Clear(); }
	}
}
