/*
 * Turns dictionary lookup, Nullable access and WeakReference access into Result values, returning
 * an Err with a fixed code instead of throwing or yielding a default.
 */
namespace SOLBENIX
{
	using System;
	using UnityEngine;

	public static class MonadicExtensions
	{
		/// <summary>
		/// A missing key becomes an ME-1 error naming the key instead of a thrown exception.
		/// </summary>
		public static Result<ValueT> Get<KeyT, ValueT>(this System.Collections.Generic.Dictionary<KeyT, ValueT> dict, KeyT key)
		{
			ValueT answer;
			if (dict.TryGetValue (key, out answer)) {
				return Result<ValueT>.Val (answer);
			} else {
				return Result<ValueT>.Err (new Error("Could not find key " + key.ToString(), "ME-1"));
			}
		}

		public static Result<ValueT> Get<ValueT>(this System.Nullable<ValueT> nullable) where ValueT : struct
		{
			if (nullable.HasValue) {
				return Result<ValueT>.Val (nullable.Value);
			} else {
				return Result<ValueT>.Err (new Error("Nullable does not have a value", "ME-2"));
			}
		}

		public static Result<ValueT> Get<ValueT>(this System.WeakReference reference)
		{
			if (reference.IsAlive) {
				try {
					// A failed cast is caught and returned as ME-3, naming the actual and
					// requested types, rather than thrown.
					ValueT newValue = (ValueT)reference.Target;
					return Result<ValueT>.Val (newValue);
				} catch (Exception) {
					return Result<ValueT>.Err (new Error("Cannot convert weak reference from " + reference.Target?.GetType () + " to " + typeof(ValueT), "ME-3"));
				}
			} else {
				return Result<ValueT>.Err (new Error("Weak reference no longer contains a value", "ME-4"));
			}
		}

	}
}
