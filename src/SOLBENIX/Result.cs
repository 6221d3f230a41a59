using System;

namespace SOLBENIX {
  /// <summary>
  /// Immutable outcome of a synchronous step: either a value (which may be null) or an Error.
  /// </summary>
  public class Result<T> {
    readonly T val;
    readonly Error err;

    Result(T val, Error err) {
      this.val = val;
      this.err = err;
    }

    public static Result<T> Val(T val) {
      return new Result<T>(val, null);
    }

    public static Result<T> Err(Error err) {
      return new Result<T>(default(T), err);
    }

    public bool HasError() {
      return err != null;
    }

    /// <summary>
    /// Runs exactly one of the two callbacks, at once.
    /// </summary>
    public void Match(Action<T> onVal, Action<Error> onErr) {
      if (err != null) {
        onErr(err);
      } else {
        onVal(val);
      }
    }

    public TOut Match<TOut>(Func<T, TOut> onVal, Func<Error, TOut> onErr) {
      return err != null ? onErr(err) : onVal(val);
    }

    /// <summary>
    /// Errors are ignored.
    /// </summary>
    public void MatchVal(Action<T> onVal) {
      if (err == null) {
        onVal(val);
      }
    }

    /// <summary>
    /// Continues into asynchronous work. On error the function is not called and the returned
    /// promise is already rejected with the same Error.
    /// </summary>
    public Promise<U> Then<U>(Func<T, Promise<U>> func) {
      return err != null ? Promise<U>.Err(err) : func(val);
    }
  }
}
