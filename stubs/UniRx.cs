// Stand-in for the UniRx plug-in (not UniRx's code): the few streams the game uses, on System.IObservable<T>, driven by the host's frames.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
    /// <summary>The "no value" value.</summary>
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();
        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
    }

    /// <summary>A stream made from a subscribe function.</summary>
    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) { return subscribe(observer); }
    }

    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext; readonly Action<Exception> onError; readonly Action onCompleted;
        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext; this.onError = onError; this.onCompleted = onCompleted;
        }
        public void OnNext(T value) { onNext?.Invoke(value); }
        public void OnError(Exception error) { onError?.Invoke(error); }
        public void OnCompleted() { onCompleted?.Invoke(); }
    }

    internal sealed class AnonymousDisposable : IDisposable
    {
        Action dispose;
        public AnonymousDisposable(Action dispose) { this.dispose = dispose; }
        public void Dispose()
        {
            Action d = dispose;
            dispose = null;
            d?.Invoke();
        }
    }

    /// <summary>Holds the upstream subscription, which may arrive after Dispose was asked.</summary>
    internal sealed class SingleDisposable : IDisposable
    {
        IDisposable inner;
        public bool IsDisposed { get; private set; }
        public void Set(IDisposable d)
        {
            if (IsDisposed) d?.Dispose(); else inner = d;
        }
        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            inner?.Dispose();
            inner = null;
        }
    }

    public static class Observable
    {
        /// <summary>Emits once a frame (after the behaviours' Update), the value being Time.frameCount.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return new AnonymousObservable<long>(observer =>
            {
                bool alive = true;
                Action tick = null;
                IDisposable sub = new AnonymousDisposable(() => { alive = false; Host.Updating -= tick; });
                tick = () =>
                {
                    if (!alive) return;
                    // This stub emits Time.frameCount; UniRx's EveryUpdate emits its own count,
                    // which starts at 0 for each subscription.
                    try { observer.OnNext(Time.frameCount); }
                    catch (Exception e)
                    {
                        // As in Unity: the error is logged (Host.Exceptions) and this stream ends; the frame goes on.
                        Debug.LogException(e);
                        sub.Dispose();
                    }
                };
                Host.Updating += tick;
                return sub;
            });
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new AnonymousObservable<T>(observer => source.Subscribe(new AnonymousObserver<T>(
                x => { if (predicate(x)) observer.OnNext(x); },
                observer.OnError,
                observer.OnCompleted)));
        }

        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return First(source, _ => true);
        }

        /// <summary>The first value that passes, then completes and lets go of the source.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new AnonymousObservable<T>(observer =>
            {
                SingleDisposable upstream = new SingleDisposable();
                bool done = false;
                upstream.Set(source.Subscribe(new AnonymousObserver<T>(
                    x =>
                    {
                        if (done || !predicate(x)) return;
                        done = true;
                        upstream.Dispose();
                        observer.OnNext(x);
                        observer.OnCompleted();
                    },
                    e => { if (!done) { done = true; observer.OnError(e); } },
                    () => { if (!done) { done = true; observer.OnCompleted(); } })));
                return upstream;
            });
        }

        /// <summary>Runs the coroutine (Host.Run) for each subscriber; emits one Unit when it ends, then completes.
        /// Disposing stops it.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return new AnonymousObservable<Unit>(observer =>
            {
                SingleDisposable run = new SingleDisposable();
                run.Set(Host.Run(coroutine(), () =>
                {
                    if (run.IsDisposed) return;
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }));
                return run;
            });
        }
    }

    public static class ObservableExtensions
    {
        static readonly Action<Exception> Throw = e => throw e;

        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return source.Subscribe(new AnonymousObserver<T>(null, Throw, null));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, Throw, null));
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes when the component's GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (disposable == null) return disposable;
            if (component == null || component.gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            GameObject go = component.gameObject;
            Action onDestroyed = null;
            onDestroyed = () =>
            {
                go.Destroyed -= onDestroyed;
                disposable.Dispose();
            };
            go.Destroyed += onDestroyed;
            return disposable;
        }
    }
}
