// Stand-in for UniRx: Unit, Subject, ReactiveProperty, Subscribe with an action, Observable.Merge
// and DelayFrame, whose values wait in a hidden "MainThreadDispatcher" object until their frame.
// Only what the project calls is here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        /// <summary>
        /// Calls the observers subscribed when it starts, so a handler may subscribe more.
        /// </summary>
        public void OnNext(T value)
        {
            foreach (var observer in observers.ToArray())
            {
                observer.OnNext(value);
            }
        }

        public void OnError(Exception error)
        {
            foreach (var observer in observers.ToArray())
            {
                observer.OnError(error);
            }
        }

        public void OnCompleted()
        {
            foreach (var observer in observers.ToArray())
            {
                observer.OnCompleted();
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new ActionDisposable(() => observers.Remove(observer));
        }
    }

    public class ReactiveProperty<T> : IObservable<T>
    {
        private readonly Subject<T> changed = new Subject<T>();
        private T value;

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        /// <summary>
        /// Setting a value that differs from the current one notifies the subscribers.
        /// </summary>
        public T Value
        {
            get => value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    this.value = value;
                    changed.OnNext(value);
                }
            }
        }

        /// <summary>
        /// Pushes the current value first, then each change.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = changed.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }
    }

    public static class Observable
    {
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return new ActionObservable<T>(observer =>
            {
                var subscriptions = sources.Select(source => source.Subscribe(observer)).ToArray();
                return new ActionDisposable(() =>
                {
                    foreach (var subscription in subscriptions)
                    {
                        subscription.Dispose();
                    }
                });
            });
        }

        /// <summary>
        /// Passes each value on frameCount frames later (by Time.frameCount), in the dispatcher's
        /// Update.
        /// </summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
        {
            return new ActionObservable<T>(observer => source.Subscribe(value =>
                MainThreadDispatcher.Post(Time.frameCount + frameCount, () => observer.OnNext(value))));
        }
    }

    internal sealed class ActionObserver<T> : IObserver<T>
    {
        private readonly Action<T> onNext;

        public ActionObserver(Action<T> onNext) => this.onNext = onNext;
        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) => throw error;

        public void OnCompleted()
        {
        }
    }

    internal sealed class ActionObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;

        public ActionObservable(Func<IObserver<T>, IDisposable> subscribe) => this.subscribe = subscribe;
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    internal sealed class ActionDisposable : IDisposable
    {
        private Action dispose;

        public ActionDisposable(Action dispose) => this.dispose = dispose;

        public void Dispose()
        {
            dispose?.Invoke();
            dispose = null;
        }
    }

    /// <summary>
    /// Lives on the hidden "MainThreadDispatcher" object, made when an item is posted and it is
    /// missing; its Update runs the items whose frame has come, before the game's own Updates, and
    /// destroying it drops them all.
    /// </summary>
    [DefaultExecutionOrder(-1000)]
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        private static readonly List<(int frame, Action action)> Pending = new List<(int frame, Action action)>();
        private static MainThreadDispatcher instance;

        internal static void Post(int frame, Action action)
        {
            if (instance == null)
            {
                instance = new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
            }

            Pending.Add((frame, action));
        }

        private void Update()
        {
            var due = Pending.FindAll(item => item.frame <= Time.frameCount);
            Pending.RemoveAll(item => item.frame <= Time.frameCount);
            foreach (var item in due)
            {
                item.action();
            }
        }

        private void OnDestroy()
        {
            Pending.Clear();
        }
    }
}
