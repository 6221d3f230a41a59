/*
 * Reads a MARM binary container into a tree of chunks. Load checks an HTTP response for an error,
 * a status outside 200–299 or a missing body, then passes the bytes to Parse. Parse requires the
 * buffer to begin with "MARM", reads one list chunk and requires that chunk to end exactly at the
 * end of the buffer. Reading goes through MemoryViewReader, a cursor over a bounded window of one
 * shared byte array. List chunks open a sub-reader over their length and read children recursively
 * until it is exhausted, while data chunks record an offset and count into the same array instead
 * of copying. Every step returns a Result, and the first error is passed straight outward.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Assertions;

using System.Linq;

namespace SOLBENIX
{
	public class MarmLoader
	{
		/// <summary>
		/// Each chunk, header included, is followed by padding so that it ends on a multiple of
		/// this many bytes, counted from the start of the reader that contains it.
		/// </summary>
		private const int ChunkAlignmentMultiple = 16;

		///
		/// Raw MARM parsing
		/// 
		public interface IChunk
		{
			byte[] type { get; }
			byte[] bytes { get; }
			int offset { get; }
			int count { get; }
			List<IChunk> children { get; }
			MemoryViewReader MakeReader ();
			byte[] GetChunkBytes ();
			bool MatchesType (string asciiString);
		}

		/// <summary>
		/// List node: only type and children carry information here, while bytes, MakeReader and
		/// GetChunkBytes return null and offset and count return zero.
		/// </summary>
		class ListChunk: IChunk
		{
			public ListChunk (byte[] type, List<IChunk> children) {
				_type = type;
				_children = children;
			}

			/// IChunk

			public byte[] type {
				get { return _type; }
				private set { _type = value; }
			}
			private byte[] _type;

			public byte[] bytes => null;

			public int offset => 0;

			public int count => 0;

			public List<IChunk> children {
				get { return _children; }
				private set { _children = value; }
			}
			private List<IChunk> _children;

			public MemoryViewReader MakeReader ()
			{
				return null;
			}

			public byte[] GetChunkBytes ()
			{
				return null;
			}

			public bool MatchesType (string asciiString)
			{
				return SignatureMatchesAscii(type, asciiString);
			}
		}

		/// <summary>
		/// Leaf node referring to count bytes at offset inside the shared backing array; the array
		/// is stored as given, and children is null.
		/// </summary>
		class DataChunk: IChunk
		{
			public DataChunk (byte[] type, byte[] bytes, int offset, int count) {
				this.type = type;
				this.bytes = bytes;
				this.offset = offset;
				this.count = count;
			}

			/// IChunk

			public byte[] type {
				get { return _type; }
				private set { _type = value; }
			}
			private byte[] _type;

			public byte[] bytes {
				get { return _bytes; }
				private set { _bytes = value; }
			}
			private byte[] _bytes;

			public int offset {
				get { return _offset; }
				private set { _offset = value; }
			}
			private int _offset;

			public int count {
				get { return _count; }
				private set { _count = value; }
			}
			private int _count;

			public List<IChunk> children => null;

			public MemoryViewReader MakeReader ()
			{
				return new MemoryViewReader(bytes, offset, count);
			}

			/// <summary>
			/// Copies the payload out, so the caller can change the result without touching the
			/// shared buffer.
			/// </summary>
			public byte[] GetChunkBytes ()
			{
				byte[] bytes = new byte[this.count];
				Array.Copy(this.bytes, this.offset, bytes, 0, this.count);
				return bytes;
			}

			public bool MatchesType (string asciiString)
			{
				return SignatureMatchesAscii(type, asciiString);
			}
		}

		/// <summary>
		/// Cursor over the window [start, start+length) of a byte array; the position only moves
		/// forward and every read is checked against the window end, not the array length.
		/// </summary>
		public class MemoryViewReader
		{
			public MemoryViewReader (byte[] backingMemory, int start, int length) {
				this._backingMemory = backingMemory;
				this._start = start;
				this._end = start + length;
				this._position = start;
			}

			public Result<byte[]> ReadBytes (int count)
			{
				// Rejects negative counts as well as reads past the window, and leaves the
				// position unchanged on failure.
				if (count < 0 || count > this._end - this._position) {
					return Result<byte[]>.Err(new Error("Unexpected end of buffer", "ML-10"));
				}
				byte[] bytes = new byte[count];
				Array.Copy(this._backingMemory, this._position, bytes, 0, count);
				this._position += count;
				return Result<byte[]>.Val(bytes);
			}

			public Result<uint> ReadUInt32 ()
			{
				return this.ReadBytes(4)
					.Match(
					bytes => {
						// Little-endian: bytes 10 01 00 00 give 0x110, i.e. 272.
						uint value = bytes[0] + ((uint)bytes[1] << 8) + ((uint)bytes[2] << 16) + ((uint)bytes[3] << 24);
						return Result<uint>.Val(value);
					},
					err => Result<uint>.Err(err)
					);
			}

			/// <summary>
			/// Same bounds check as ReadBytes, but the position is not advanced, so the next read
			/// sees the same bytes.
			/// </summary>
			public Result<byte[]> PeekBytes (int count)
			{
				if (count < 0 || count > this._end - this._position) {
					return Result<byte[]>.Err(new Error("Unexpected end of buffer", "ML-11"));
				}
				byte[] bytes = new byte[count];
				Array.Copy(this._backingMemory, this._position, bytes, 0, count);
				return Result<byte[]>.Val(bytes);
			}

			public Result<Unit> SkipBytes (int count)
			{
				if (count < 0 || count > this._end - this._position) {
					return Result<Unit>.Err(new Error("Unexpected end of buffer", "ML-12"));
				}
				this._position += count;
				return Result<Unit>.Val(null);
			}

			public Result<Unit> SkipToAlignment ()
			{
				// Alignment is relative to this reader's start, not to the backing array: at 37
				// bytes in, misalignment is 5 and 11 bytes are skipped to reach 48. If the window
				// ends before the padding, this fails with ML-12.
				int misalignment = (this._position - this._start) % ChunkAlignmentMultiple;
				if (misalignment > 0) {
					return this.SkipBytes(ChunkAlignmentMultiple - misalignment);
				} else {
					return Result<Unit>.Val(null);
				}
			}

			public bool AtEnd ()
			{
				return this._position == this._end;
			}

			/// <summary>
			/// The offset is captured before skipping so that the chunk points at the payload
			/// start; no bytes are copied.
			/// </summary>
			public Result<IChunk> ReadIntoDataChunk (byte[] type, int count)
			{
				int newOffset = this._position;
				return this.SkipBytes(count).Match(
					ok => Result<IChunk>.Val(new DataChunk(type, this._backingMemory, newOffset, count)),
					err => Result<IChunk>.Err(err)
					);
			}

			/// <summary>
			/// The sub-reader starts at the current position, so alignment inside it is measured
			/// from the first byte of the child data.
			/// </summary>
			public Result<MemoryViewReader> ReadIntoSubReader (int count)
			{
				int newOffset = this._position;
				return this.SkipBytes(count).Match(
					ok => Result<MemoryViewReader>.Val(new MemoryViewReader(this._backingMemory, newOffset, count)),
					err => Result<MemoryViewReader>.Err(err)
					);
			}

			private byte[] _backingMemory;
			private int _start;
			private int _end;
			private int _position;
		}

		/// <summary>
		/// The returned promise settles only after the HTTP promise does; HTTP failures and parse
		/// errors both reject it.
		/// </summary>
		public static Promise<IChunk> Load (Promise<IHttpResponse> httpPromise, Uri url)
		{
			Promise<IChunk> result = new Promise<IChunk>();
			httpPromise.Match(
				response => {
					if (response.error != null) {
						result.Reject(new Error("URL " + url + " failed to load: " + response.error, "ML-1"));
						return;
					}
					if (response.status < 200 || response.status > 299) {
						result.Reject(new Error("URL " + url + " failed to load: " + response.url, "ML-2"));
						return;
					}
					byte[] bodyBytes = response.bodyBytes;
					if (bodyBytes == null) {
						result.Reject(new Error("URL " + url + " contained no response body", "ML-3"));
						return;
					}
					Parse(bodyBytes, url).Match(
						chunk => result.Accept(chunk),
						err => result.Reject(err)
						);
				},
				err => result.Reject(err)
				);
			return result;
		}

		/// <summary>
		/// Data must be exactly one top-level list chunk. That chunk's trailing padding is read
		/// from the whole buffer, so a file whose size is not a multiple of 16 fails: for 36 bytes,
		/// 12 padding bytes are wanted but none remain, and this is reported as ML-7.
		/// </summary>
		public static Result<IChunk> Parse (byte[] data, Uri url)
		{
			if (data == null) {
				return Result<IChunk>.Err(new Error("URL " + url + " contained no response body", "ML-4"));
			}
			MemoryViewReader reader = new MemoryViewReader(data, 0, data.Length);
			// Peeking leaves the signature in place for ReadListChunk, which reads it again.
			return reader.PeekBytes(4).Match (
				signature => {
					if (!IsMarmSignature(signature) ) {
						// This is not a MARM file.
						return Result<IChunk>.Err(new Error("URL " + url + " did not contain MARM header", "ML-5"));
					}
					return ReadListChunk(reader).Match (
						chunk => {
							// This looks like a valid MARM file. Verify there is no garbage after the main chunk.
							if (!reader.AtEnd()) {
								return Result<IChunk>.Err(new Error("URL " + url + " contained garbage at end of MARM response", "ML-6"));
							}
							return Result<IChunk>.Val(chunk);
						},
						err => {
							return Result<IChunk>.Err(new Error("URL " + url + ": " + err, "ML-7"));
						}
						);
				},
				err => {
					return Result<IChunk>.Err(new Error("URL " + url + ": " + err, "ML-8"));
				}
				);
		}

		/// <summary>
		/// Any four-byte signature other than "MARM" is treated as a data chunk; the peek leaves it
		/// for the chosen reader to consume.
		/// </summary>
		private static Result<IChunk> ReadChunk (MemoryViewReader reader)
		{
			return reader.PeekBytes(4).Match(
				signature => {
					if (IsMarmSignature(signature)) {
						return ReadListChunk(reader);
					} else {
						return ReadDataChunk(reader);
					}
				},
				err => Result<IChunk>.Err(err)
				);
		}

		/// <summary>
		/// The list header is 16 bytes: "MARM", a little-endian uint32 length, a four-byte type and
		/// four ignored bytes. The length covers the children including their own padding; a length
		/// above int.MaxValue casts to a negative count, which SkipBytes rejects.
		/// </summary>
		private static Result<IChunk> ReadListChunk (MemoryViewReader reader)
		{
			return reader.ReadBytes(4).Match(
				signature => {
					if (!IsMarmSignature(signature)) {
						return Result<IChunk>.Err(new Error("Unexpected list chunk signature", "ML-9"));
					}
					return reader.ReadUInt32().Match(
						length => {
							return reader.ReadBytes(4).Match(
								type => {
									return reader.SkipBytes(4).Match(
										ok => {
											List<IChunk> children = new List<IChunk>();
											return reader.ReadIntoSubReader((int)length).Match(
												childReader => {
													// Children are read until the sub-reader is exactly
													// exhausted. A child cut off partway through its
													// header, payload or padding gives an end-of-buffer
													// error that aborts the whole list.
													while (!childReader.AtEnd()) {
														Result<IChunk> childChunk = ReadChunk(childReader);
														if (childChunk.HasError()) {
															return childChunk;
														}
														childChunk.MatchVal(child => {
															children.Add(child);
														});
													}
													// Padding after the list is measured in the outer
													// reader, from that reader's start.
													return reader.SkipToAlignment().Match(ok2 => Result<IChunk>.Val(new ListChunk(type, children)), err => Result<IChunk>.Err(err));
												},
												err => Result<IChunk>.Err(err)
												);
										},
										err => Result<IChunk>.Err(err)
										);
								},
								err => Result<IChunk>.Err(err)
								);
						},
						err => Result<IChunk>.Err(err)
						);
				},
				err => Result<IChunk>.Err(err)
				);
		}

		/// <summary>
		/// The data header is 16 bytes: the type signature, a little-endian uint32 payload length
		/// and eight ignored bytes, followed by the payload and padding to the next multiple of 16.
		/// </summary>
		private static Result<IChunk> ReadDataChunk (MemoryViewReader reader)
		{
			return reader.ReadBytes(4).Match(
				signature => {
					return reader.ReadUInt32().Match(
						length => {
							return reader.SkipBytes(8).Match(
								ok => {
									return reader.ReadIntoDataChunk(signature, (int)length).Match(
										chunk => {
											return reader.SkipToAlignment().Match(
												ok2 => Result<IChunk>.Val(chunk),
												err => Result<IChunk>.Err(err)
												);
										},
										err => Result<IChunk>.Err(err)
										);
								},
								err => Result<IChunk>.Err(err)
								);
						},
						err => Result<IChunk>.Err(err)
						);
				},
				err => Result<IChunk>.Err(err)
				);
		}

		private static bool IsMarmSignature (byte[] signature)
		{
			return SignatureMatchesAscii(signature, "MARM");
		}

		private static bool SignatureMatchesAscii (byte[] signature, string asciiString)
		{
			// Compares byte by byte against the ASCII encoding, so lengths must match too; a
			// string of other than four characters never matches a type read by this parser.
			return signature.SequenceEqual(Encoding.ASCII.GetBytes(asciiString));
		}
	}
}
