using System;
using System.Collections.Generic;

namespace SOLBENIX {
  /// <summary>
  /// A value or Error that arrives later. There is no dispatcher: listeners run synchronously on
  /// the thread that settles the promise, in the order they were added, and a listener added to a
  /// settled promise runs at once, inside Match.
  /// </summary>
  public class Promise<T> {
    bool settled;
    T val;
    Error err;
    Queue<Action> listeners = new Queue<Action>();
    bool running;

    public static Promise<T> Val(T val) {
      var promise = new Promise<T>();
      promise.Accept(val);
      return promise;
    }

    public static Promise<T> Err(Error err) {
      var promise = new Promise<T>();
      promise.Reject(err);
      return promise;
    }

    /// <summary>
    /// Only the first Accept or Reject counts; any later one is ignored and does not throw.
    /// </summary>
    public void Accept(T val) {
      if (settled) return;
      settled = true;
      this.val = val;
      Run();
    }

    public void Reject(Error err) {
      if (settled) return;
      settled = true;
      this.err = err;
      Run();
    }

    public void Match(Action<T> onVal, Action<Error> onErr) {
      listeners.Enqueue(() => {
        if (err != null) {
          onErr(err);
        } else {
          onVal(val);
        }
      });
      if (settled) Run();
    }

    /// <summary>
    /// Errors are ignored.
    /// </summary>
    public void MatchVal(Action<T> onVal) {
      Match(onVal, err => {});
    }

    public void MatchErr(Action<Error> onErr) {
      Match(val => {}, onErr);
    }

    /// <summary>
    /// Flat-map: the returned promise follows the one func returns. A rejection passes through
    /// without calling func.
    /// </summary>
    public Promise<U> Then<U>(Func<T, Promise<U>> func) {
      var next = new Promise<U>();
      Match(val => func(val).Match(next.Accept, next.Reject), next.Reject);
      return next;
    }

    /// <summary>
    /// A value passes through; on error the returned promise follows the one func returns.
    /// </summary>
    public Promise<T> Catch(Func<Error, Promise<T>> func) {
      var next = new Promise<T>();
      Match(next.Accept, err => func(err).Match(next.Accept, next.Reject));
      return next;
    }

    /// <summary>
    /// Accepts with the values in the order of the input list once all are accepted, or rejects
    /// with the first error. An empty list accepts at once.
    /// </summary>
    public static Promise<List<T>> All(List<Promise<T>> promises) {
      var all = new Promise<List<T>>();
      var values = new List<T>(new T[promises.Count]);
      int left = promises.Count;
      if (left == 0) {
        all.Accept(values);
      }
      for (int i = 0; i < promises.Count; i++) {
        int index = i;
        promises[i].Match(val => {
          values[index] = val;
          if (--left == 0) all.Accept(values);
        }, all.Reject);
      }
      return all;
    }

    /// <summary>
    /// Runs the queued listeners of a settled promise. A listener that subscribes to this promise
    /// again is queued behind the others for the loop already running. If a listener throws, the
    /// exception goes to the caller and the listeners behind it run on the next Match.
    /// </summary>
    void Run() {
      if (running) return;
      running = true;
      try {
        while (listeners.Count > 0) {
          listeners.Dequeue()();
        }
      } finally {
        running = false;
      }
    }
  }
}
