/*
 * Drives zlib-format decompression as a resumable state machine kept in Mode. Inflate reads the
 * two header bytes and an optional four-byte dictionary id, hands compressed data to Blocks, and
 * then checks a four-byte big-endian trailer against CheckBuffer[0]. A negative window size
 * selects raw mode (NoWrap), which skips both header and trailer. The expected order is
 * Initialize, then repeated Inflate calls (with SetDictionary when ZNeedDict is returned), then
 * End. Sync and SyncPoint support recovery after corrupt data.
 */
namespace Zlib.Inflate {
	internal sealed class InflateState {
		
		private const int MaxWindowBits = 15;
		
		private const int PresetDict = 32;
		
		internal const int NoFlush = 0;
		internal const int PartialFlush = 1;
		internal const int SyncFlush = 2;
		internal const int FullFlush = 3;
		internal const int FinishFlush = 4;
		
		private const int ZDeflated = 8;
		
		private const int ZOk = 0;
		private const int ZStreamEnd = 1;
		private const int ZNeedDict = 2;
		private const int ZErrno = -1;
		private const int ZStreamError = -2;
		private const int ZDataError = -3;
		private const int ZMemError = -4;
		private const int ZBufError = -5;
		private const int ZVersionError = -6;
		
		private const int StateMethod = 0;
		private const int StateFlag = 1;
		private const int StateDict4 = 2;
		private const int StateDict3 = 3;
		private const int StateDict2 = 4;
		private const int StateDict1 = 5;
		private const int StateDict0 = 6;
		private const int StateBlocks = 7;
		private const int StateCheck4 = 8;
		private const int StateCheck3 = 9;
		private const int StateCheck2 = 10;
		private const int StateCheck1 = 11;
		private const int StateDone = 12;
		private const int StateBad = 13;
		
		/// <summary>
		/// Holds one of the State constants; Inflate resumes from it on each call.
		/// </summary>
		internal int Mode;
		internal int HeaderByte;
		internal long Checksum;
		
		/// <summary>
		/// Used by Sync as the count of marker bytes matched so far. Header errors set it to 5 and
		/// block errors set it to 0.
		/// </summary>
		internal int Marker;
		internal int NoWrap;
		internal int WindowBits;
		
		internal InflateBlocks Blocks;
		
		internal long[] CheckBuffer;
		
		private static byte[] Mark = new byte[]{0, 0, (byte) (EnterpriseDT.Net.Zlib.SupportClass.Identity(255L)), (byte) (EnterpriseDT.Net.Zlib.SupportClass.Identity(255L))};
		
		public InflateState()
		{
			CheckBuffer = new long[1];
		}
		
		/// <summary>
		/// Needs Blocks to exist, so it is only usable between Initialize and End. Raw streams
		/// restart at StateBlocks (7), and wrapped streams restart at StateMethod (0).
		/// </summary>
		internal int Reset(EnterpriseDT.Net.Zlib.ZStream stream)
		{
			if (stream == null || stream.K9LOIyPMu == null)
				return ZStreamError;
			stream.total_in = stream.total_out = 0;
			stream.msg = null;
			stream.K9LOIyPMu.Mode = stream.K9LOIyPMu.NoWrap != 0?7:0;
			stream.K9LOIyPMu.Blocks.eDpb0EZnl(stream, null);
			return ZOk;
		}
		
		internal int End(EnterpriseDT.Net.Zlib.ZStream stream)
		{
			if (Blocks != null)
				Blocks.gCiPubHkT(stream);
			Blocks = null;
			return ZOk;
		}
		
		internal int Initialize(EnterpriseDT.Net.Zlib.ZStream stream, int windowBits)
		{
			stream.msg = null;
			Blocks = null;
			NoWrap = 0;
			// A negative size means raw mode, so -15 becomes a 15-bit window with NoWrap set.
			if (windowBits < 0)
			{
				windowBits = - windowBits;
				NoWrap = 1;
			}
			if (windowBits < 8 || windowBits > MaxWindowBits)
			{
				End(stream);
				return ZStreamError;
			}
			WindowBits = windowBits;
			// The window holds 1 << windowBits bytes, for example 32768 for 15 bits. This object
			// is passed only when the stream has a header and trailer.
			stream.K9LOIyPMu.Blocks = new InflateBlocks(stream, stream.K9LOIyPMu.NoWrap != 0?null:this, 1 << windowBits);
			
			Reset(stream);
			return ZOk;
		}
		
		internal int Inflate(EnterpriseDT.Net.Zlib.ZStream stream, int flush)
		{
			if (stream == null || stream.K9LOIyPMu == null || stream.next_in == null)
				return ZStreamError;
			// From here on, flush is the code returned once some input has been used: ZBufError
			// when finishing, ZOk otherwise. Result starts at ZBufError, so a call that consumes
			// nothing reports that.
			flush = flush == FinishFlush?ZBufError:ZOk;
			int result = ZBufError;
			// Each case either returns, jumps on with goto, or breaks out of the switch so the
			// loop dispatches again on the new Mode. A break after setting StateBad therefore ends
			// the call with ZDataError.
			while (true)
			{
				int flag;
				switch (stream.K9LOIyPMu.Mode)
				{
					case StateMethod: 
						// Running out of input returns with Mode unchanged, so the next call
						// resumes at this same byte; every byte-reading state behaves this way.
						if (stream.avail_in == 0)
							return result;
						result = flush;
						
						stream.avail_in--;
						stream.total_in++;
						// The low four bits give the method and must be 8. For 0x78 the method is
						// 8.
						if (((stream.K9LOIyPMu.HeaderByte = stream.next_in[stream.next_in_index++]) & MaxWindowBits) != ZDeflated)
						{
							stream.K9LOIyPMu.Mode = StateBad;
							stream.msg = "unknown compression method";
							stream.K9LOIyPMu.Marker = 5;
							break;
						}
						
						// The high four bits plus 8 give the stream's window size, which must not
						// exceed the configured one. For 0x78 that is 7 + 8 = 15.
						if ((stream.K9LOIyPMu.HeaderByte >> 4) + ZDeflated > stream.K9LOIyPMu.WindowBits)
						{
							stream.K9LOIyPMu.Mode = StateBad;
							stream.msg = "invalid window size";
							stream.K9LOIyPMu.Marker = 5;
							break;
						}
						
						stream.K9LOIyPMu.Mode = StateFlag;
						goto case StateFlag;
					
					case StateFlag: 
						if (stream.avail_in == 0)
							return result;
						result = flush;
						
						stream.avail_in--;
						stream.total_in++;
						flag = stream.next_in[stream.next_in_index++] & 0xff;
						// The two header bytes, read as a 16-bit number, must be a multiple of 31.
						// For example, 0x78 0x9C gives 30876, which is 31 × 996.
						if (((stream.K9LOIyPMu.HeaderByte << 8) + flag) % 31 != 0)
						{
							stream.K9LOIyPMu.Mode = StateBad;
							stream.msg = "incorrect header check";
							stream.K9LOIyPMu.Marker = 5;
							break;
						}
						
						if ((flag & PresetDict) == 0)
						{
							stream.K9LOIyPMu.Mode = StateBlocks;
							break;
						}
						stream.K9LOIyPMu.Mode = StateDict4;
						
						goto case StateDict4;
					
					case StateDict4: 
						if (stream.avail_in == 0)
							return result;
						result = flush;
						
						stream.avail_in--;
						stream.total_in++;
						// The four dictionary id bytes are assembled big-endian into Checksum
						// across this state and the next three.
						stream.K9LOIyPMu.Checksum = ((long) ((stream.next_in[stream.next_in_index++]) & 0xff) << 24) & 0xff000000L;
						stream.K9LOIyPMu.Mode = StateDict3;
						
						goto case StateDict3;
					
					case StateDict3: 
						if (stream.avail_in == 0)
							return result;
						result = flush;
						
						stream.avail_in--;
						stream.total_in++;
						stream.K9LOIyPMu.Checksum += ((stream.next_in[stream.next_in_index++]) & 0xff) << 16 & 0xff0000;
						stream.K9LOIyPMu.Mode = StateDict2;
						
						goto case StateDict2;
					
					case StateDict2: 
						if (stream.avail_in == 0)
							return result;
						result = flush;
						
						stream.avail_in--;
						stream.total_in++;
						stream.K9LOIyPMu.Checksum += ((stream.next_in[stream.next_in_index++]) & 0xff) << 8 & 0xff00;
						stream.K9LOIyPMu.Mode = StateDict1;
						
						goto case StateDict1;
					
					case StateDict1: 
						if (stream.avail_in == 0)
							return result;
						result = flush;
						
						stream.avail_in--;
						stream.total_in++;
						stream.K9LOIyPMu.Checksum += ((stream.next_in[stream.next_in_index++]) & 0xff);
						stream.adler = stream.K9LOIyPMu.Checksum;
						stream.K9LOIyPMu.Mode = StateDict0;
						// The caller must now call SetDictionary, which checks this id against
						// stream.adler.
						return ZNeedDict;
					
					case StateDict0: 
						// Reached when Inflate is called again without a successful SetDictionary,
						// which leaves the stream permanently bad.
						stream.K9LOIyPMu.Mode = StateBad;
						stream.msg = "need dictionary";
						stream.K9LOIyPMu.Marker = 0;
						return ZStreamError;
					
					case StateBlocks: 
						// A ZOk from Blocks is mapped to flush, and anything other than
						// end-of-stream is returned to the caller unchanged.
						result = stream.K9LOIyPMu.Blocks.bNlnB1RYR(stream, result);
						if (result == ZDataError)
						{
							stream.K9LOIyPMu.Mode = StateBad;
							stream.K9LOIyPMu.Marker = 0;
							break;
						}
						if (result == ZOk)
							result = flush;
						if (result != ZStreamEnd)
							return result;
						result = flush;
						// CheckBuffer is handed over here, and its first element is compared with
						// the trailer once all four trailer bytes have been read.
						stream.K9LOIyPMu.Blocks.eDpb0EZnl(stream, stream.K9LOIyPMu.CheckBuffer);
						if (stream.K9LOIyPMu.NoWrap != 0)
						{
							stream.K9LOIyPMu.Mode = StateDone;
							break;
						}
						stream.K9LOIyPMu.Mode = StateCheck4;
						
						goto case StateCheck4;
					
					case StateCheck4: 
						if (stream.avail_in == 0)
							return result;
						result = flush;
						
						stream.avail_in--;
						stream.total_in++;
						// The trailer is read big-endian in the same four-step way as the
						// dictionary id.
						stream.K9LOIyPMu.Checksum = ((stream.next_in[stream.next_in_index++]) & 0xff) << 24 & unchecked((int) 0xff000000);
						stream.K9LOIyPMu.Mode = StateCheck3;
						
						goto case StateCheck3;
					
					case StateCheck3: 
						if (stream.avail_in == 0)
							return result;
						result = flush;
						
						stream.avail_in--;
						stream.total_in++;
						stream.K9LOIyPMu.Checksum += ((stream.next_in[stream.next_in_index++]) & 0xff) << 16 & 0xff0000;
						stream.K9LOIyPMu.Mode = StateCheck2;
						
						goto case StateCheck2;
					
					case StateCheck2: 
						if (stream.avail_in == 0)
							return result;
						result = flush;
						
						stream.avail_in--;
						stream.total_in++;
						stream.K9LOIyPMu.Checksum += ((stream.next_in[stream.next_in_index++]) & 0xff) << 8 & 0xff00;
						stream.K9LOIyPMu.Mode = StateCheck1;
						
						goto case StateCheck1;
					
					case StateCheck1: 
						if (stream.avail_in == 0)
							return result;
						result = flush;
						
						stream.avail_in--;
						stream.total_in++;
						stream.K9LOIyPMu.Checksum += ((stream.next_in[stream.next_in_index++]) & 0xff);
						// Only the low 32 bits of each value take part in the comparison.
						if ((int) (stream.K9LOIyPMu.CheckBuffer[0]) != (int) (stream.K9LOIyPMu.Checksum))
						{
							stream.K9LOIyPMu.Mode = StateBad;
							stream.msg = "incorrect data check";
							stream.K9LOIyPMu.Marker = 5;
							break;
						}
						stream.K9LOIyPMu.Mode = StateDone;
						
						goto case StateDone;
					
					case StateDone: 
						return ZStreamEnd;
					
					case StateBad: 
						return ZDataError;
					
					default: 
						return ZStreamError;
				}
			}
		}
		
		internal int SetDictionary(EnterpriseDT.Net.Zlib.ZStream stream, byte[] dictionary, int dictLength)
		{
			int index = 0;
			int length = dictLength;
			
			// Only valid straight after Inflate has returned ZNeedDict.
			if (stream == null || stream.K9LOIyPMu == null || stream.K9LOIyPMu.Mode != StateDict0)
				return ZStreamError;
			// The value computed over the dictionary must equal the id read from the header;
			// otherwise nothing is changed.
			if (stream.avq.Girb4ux0x(1L, dictionary, ZOk, dictLength) != stream.adler)
				return ZDataError;
			stream.adler = stream.avq.Girb4ux0x(0L, null, ZOk, ZOk);
			// Only the last window-minus-one bytes are kept. With 15 bits and a 40000-byte
			// dictionary, length becomes 32767 and index becomes 7233.
			if (length >= (1 << stream.K9LOIyPMu.WindowBits))
			{
				length = (1 << stream.K9LOIyPMu.WindowBits) - 1;
				index = dictLength - length;
			}
			stream.K9LOIyPMu.Blocks.XaSa15wJT(dictionary, index, length);
			
			stream.K9LOIyPMu.Mode = StateBlocks;
			return ZOk;
		}
		
		internal int Sync(EnterpriseDT.Net.Zlib.ZStream stream)
		{
			if (stream == null || stream.K9LOIyPMu == null)
				return ZStreamError;
			// The stream is marked bad first, so if no marker is found, later Inflate calls keep
			// returning ZDataError.
			if (stream.K9LOIyPMu.Mode != StateBad)
			{
				stream.K9LOIyPMu.Mode = StateBad;
				stream.K9LOIyPMu.Marker = 0;
			}
			int count;
			// No available input returns ZBufError without scanning.
			if ((count = stream.avail_in) == ZOk)
				return ZBufError;
			int p = stream.next_in_index;
			int m = stream.K9LOIyPMu.Marker;
			// Each byte equal to Mark[m] advances m. A mismatched nonzero byte resets m to 0, and
			// a mismatched zero sets m to 4 - m. A Marker of 5 skips the loop and returns
			// ZDataError.
			while (count != 0 && m < 4)
			{
				if (stream.next_in[p] == Mark[m])
					m++;
				else if (stream.next_in[p] != 0)
					m = 0;
				else
					m = 4 - m;
				p++; count--;
			}
			// Scanned bytes count as consumed even when no marker is found, and the partial match
			// is kept in Marker for the next call.
			stream.total_in += p - stream.next_in_index;
			stream.next_in_index = p;
			stream.avail_in = count;
			stream.K9LOIyPMu.Marker = m;
			if (m != 4)
				return ZDataError;
			// Reset zeroes the byte counters, so they are saved here and restored afterwards;
			// decoding then continues at StateBlocks.
			long totalIn = stream.total_in;
			long totalOut = stream.total_out;
			Reset(stream);
			stream.total_in = totalIn;
			stream.total_out = totalOut;
			stream.K9LOIyPMu.Mode = StateBlocks;
			return ZOk;
		}
		
		internal int SyncPoint(EnterpriseDT.Net.Zlib.ZStream stream)
		{
			// Returns ZStreamError after End, because End clears Blocks.
			if (stream == null || stream.K9LOIyPMu == null || stream.K9LOIyPMu.Blocks == null)
				return ZStreamError;
			return stream.K9LOIyPMu.Blocks.ShXI2bwak();
		}
	}
}
