// Stand-in for UniRx (Reactive Extensions for Unity): what the game calls, handed on to System.Reactive; time runs on the frame clock.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;
using RS = System.Reactive.Subjects;
using RD = System.Reactive.Disposables;

namespace UniRx
{
    public struct Unit { public static readonly Unit Default = default; }

    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        readonly RS.Subject<T> s = new RS.Subject<T>();
        public void OnNext(T value) => s.OnNext(value);
        public void OnError(Exception error) => s.OnError(error);
        public void OnCompleted() => s.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => s.Subscribe(observer);
    }

    public class CompositeDisposable : IDisposable
    {
        readonly RD.CompositeDisposable d = new RD.CompositeDisposable();
        public void Add(IDisposable item) => d.Add(item);
        public void Clear() => d.Clear();
        public void Dispose() => d.Dispose();
    }

    // Only `value` is serialized; the subject is made on first use, so each clone gets its own.
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [SerializeField] T value;
        [NonSerialized] RS.Subject<T> changed;
        /// <summary>
        /// This ReactiveProperty has no Dispose, unlike UniRx's, which is IDisposable and completes
        /// its subscribers when disposed.
        /// </summary>
        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; }
        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed?.OnNext(value);
            }
        }
        public IDisposable Subscribe(IObserver<T> observer)
        {
            var d = (changed ??= new RS.Subject<T>()).Subscribe(observer);
            observer.OnNext(value);
            return d;
        }
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int initialValue) : base(initialValue) { } }
    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool initialValue) : base(initialValue) { } }
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { public FloatReactiveProperty() { } public FloatReactiveProperty(float initialValue) : base(initialValue) { } }

    // The engine calls Tick after each frame's Updates and Reset between tests.
    internal static class FrameClock
    {
        internal static HistoricalScheduler Scheduler = new HistoricalScheduler(), Unscaled = new HistoricalScheduler();
        internal static RS.Subject<long> Update = new RS.Subject<long>();
        static long frame;
        internal static void Tick()
        {
            // Scaled time, rounded to whole ticks so 50 frames of 0.02f make exactly 1 s.
            try { Scheduler.AdvanceBy(TimeSpan.FromTicks((long)Math.Round(Time.deltaTime * (double)TimeSpan.TicksPerSecond))); }
            finally { Scheduler.Stop(); } // a throwing callback must not leave it "running"
            try { Unscaled.AdvanceBy(TimeSpan.FromTicks((long)Math.Round(Time.unscaledDeltaTime * (double)TimeSpan.TicksPerSecond))); }
            finally { Unscaled.Stop(); }
            Update.OnNext(++frame);
        }
        internal static void Reset() { Scheduler = new HistoricalScheduler(); Unscaled = new HistoricalScheduler(); Update = new RS.Subject<long>(); frame = 0; }
    }

    // UniRx's scheduler handle; the only one the game names is the main-thread clock that ignores Time.timeScale.
    public interface IScheduler { }
    public static class Scheduler
    {
        public static readonly IScheduler MainThreadIgnoreTimeScale = new Unscaled();
        sealed class Unscaled : IScheduler { }
    }

    public static class Observable
    {
        // The clock is read at subscribe time, so nothing holds a scheduler from before a Reset.
        static IObservable<T> OnClock<T>(Func<HistoricalScheduler, IObservable<T>> f) => Rx.Defer(() => f(FrameClock.Scheduler));
        static IObservable<bool> When(Action<Action> add, Action<Action> remove) => Rx.Create<bool>(o =>
        {
            Action h = () => o.OnNext(true);
            add(h);
            return RD.Disposable.Create(() => remove(h));
        });

        public static IObservable<long> Timer(TimeSpan dueTime) => OnClock(s => Rx.Timer(dueTime, s));
        /// <summary>
        /// The scheduler argument is ignored and the unscaled frame clock is always used, whereas
        /// UniRx runs the timer on whatever scheduler is passed.
        /// </summary>
        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler unscaled) => Rx.Defer(() => Rx.Timer(dueTime, FrameClock.Unscaled));
        public static IObservable<long> Interval(TimeSpan period) => OnClock(s => Rx.Interval(period, s));
        public static IObservable<long> EveryUpdate() => Rx.Defer(() => FrameClock.Update);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => Rx.Select(source, selector);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => OnClock(s => Rx.Delay(source, dueTime, s));
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) => OnClock(s => Rx.Sample(source, interval, s));
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, value);
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) => Rx.Defer(() => { onSubscribe(); return source; });

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) =>
            target is MonoBehaviour mb ? Rx.TakeUntil(source, When(h => mb.onDisable += h, h => mb.onDisable -= h)) : source.TakeUntilDisable(target.gameObject);
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target) =>
            Rx.TakeUntil(source, When(h => target.onDisable += h, h => target.onDisable -= h));

        // Current value at subscribe, then one check per frame; completes once a UnityEngine.Object source is destroyed.
        public static IObservable<TProp> ObserveEveryValueChanged<TSource, TProp>(this TSource source, Func<TSource, TProp> propertySelector) where TSource : class =>
            Rx.Create<TProp>(o =>
            {
                bool gone() => source is UnityEngine.Object u && !u;
                if (gone()) { o.OnCompleted(); return RD.Disposable.Empty; }
                var last = propertySelector(source);
                o.OnNext(last);
                return FrameClock.Update.Subscribe(_ =>
                {
                    if (gone()) { o.OnCompleted(); return; }
                    var v = propertySelector(source);
                    if (EqualityComparer<TProp>.Default.Equals(v, last)) return;
                    last = v;
                    o.OnNext(v);
                });
            });
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component is MonoBehaviour mb) mb.onDestroy += () => disposable.Dispose();
            else component.gameObject.onDestroy += () => disposable.Dispose();
            return disposable;
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => Rx.Create<Unit>(o =>
        {
            UnityEngine.Events.UnityAction a = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(a);
            return RD.Disposable.Create(() => button.onClick.RemoveListener(a));
        });
    }
}

namespace UniRx.Triggers
{
    // One trigger component per kind, added to the GameObject on first use; each forwards its event to its subject.
    // The subject is kept outside the component's fields, so a clone made by Instantiate gets a fresh one.
    internal abstract class TriggerBase<T> : MonoBehaviour
    {
        /// <summary>
        /// These subjects never complete, even when their object is destroyed, while UniRx's
        /// trigger streams complete on destroy.
        /// </summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<TriggerBase<T>, Subject<T>> streams = new();
        internal Subject<T> Stream => streams.GetValue(this, _ => new Subject<T>());
    }
    internal sealed class ObservablePointerDownTrigger : TriggerBase<PointerEventData>, IPointerDownHandler { public void OnPointerDown(PointerEventData eventData) => Stream.OnNext(eventData); }
    internal sealed class ObservablePointerUpTrigger : TriggerBase<PointerEventData>, IPointerUpHandler { public void OnPointerUp(PointerEventData eventData) => Stream.OnNext(eventData); }
    internal sealed class ObservablePointerClickTrigger : TriggerBase<PointerEventData>, IPointerClickHandler { public void OnPointerClick(PointerEventData eventData) => Stream.OnNext(eventData); }
    internal sealed class ObservableCollision2DTrigger : TriggerBase<Collision2D> { void OnCollisionEnter2D(Collision2D c) => Stream.OnNext(c); }
    internal sealed class ObservableTrigger2DTrigger : TriggerBase<Collider2D> { void OnTriggerEnter2D(Collider2D c) => Stream.OnNext(c); }

    public static class ObservableTriggerExtensions
    {
        static IObservable<T> Get<TTrigger, T>(GameObject go) where TTrigger : TriggerBase<T>
        {
            var t = go.GetComponent<TTrigger>();
            if (t == null) t = go.AddComponent<TTrigger>();
            return t.Stream;
        }
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component) => Get<ObservablePointerDownTrigger, PointerEventData>(component.gameObject);
        public static IObservable<PointerEventData> OnPointerUpAsObservable(this UIBehaviour component) => Get<ObservablePointerUpTrigger, PointerEventData>(component.gameObject);
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component) => Get<ObservablePointerClickTrigger, PointerEventData>(component.gameObject);
        public static IObservable<Collision2D> OnCollisionEnter2DAsObservable(this GameObject gameObject) => Get<ObservableCollision2DTrigger, Collision2D>(gameObject);
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this GameObject gameObject) => Get<ObservableTrigger2DTrigger, Collider2D>(gameObject);
    }
}
