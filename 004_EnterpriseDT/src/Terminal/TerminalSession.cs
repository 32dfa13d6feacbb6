/*
 * Wraps an SSH channel as a character terminal. FeedInput takes in input, and ReadKey consumes it
 * key by key: it maps newlines, has the Terminal object translate control characters and escape
 * sequences, and holds back an escape sequence that is not yet complete. The output methods turn
 * text, erase, cursor and special requests into bytes from the same Terminal object. They write
 * those bytes to the channel through TranslateOutputByte, which applies the newline mode.
 */
using System;
using System.IO;

namespace Terminal
{
	internal class TerminalSession
	{

		/// <summary>
		/// All sessions share this row and column, which ResetCursorPosition uses; it starts as
		/// 0,0.
		/// </summary>
		public static int[] CursorOrigin = new int[2]; 
		
		EnterpriseDT.Net.FtpServer.SFtp.Terminal terminal;
		private bool lastWasCarriageReturn;
		private bool bellEnabled ;
		/// <summary>
		/// In mode 1, newlines are CR LF and bare CR or LF is paired up on output. Mode 2 uses CR
		/// and skips the input CR mapping, and mode 3 uses LF; any other value gets CR LF from
		/// GetNewLine without output pairing.
		/// </summary>
		private int lineMode = 1;
		private int columns ;
		private int rows;
		private byte[] inputBuffer;
		private int inputLength;
		private int inputOffset;
		/// <summary>
		/// Bytes still awaited to complete an escape sequence; while this is above zero, FeedInput
		/// appends instead of replacing the buffer.
		/// </summary>
		private int pendingLength;
		private SshServerChannels.SshServerChannel channel;
		
		internal TerminalSession(SshServerChannels.SshServerChannel channel, string terminalType, int columns, int rows)
		{
			this.channel = channel;
			this.rows = rows;
			this.columns = columns;
			bellEnabled = true;
			lastWasCarriageReturn = false;
			terminal = new EnterpriseDT.Net.FtpServer.SFtp.Terminal(terminalType);
		}
		public int GetLineMode() { return lineMode; }
		public void SetLineMode(int mode) { lineMode = mode; }

		public string GetNewLine()
		{
			if(lineMode == 2)
				return "\r";
			else if(lineMode == 3)
				return "\n";
			return "\r\n";
		}

		public bool FeedInput(byte[] data, int offset, int count)
		{
			// When nothing is awaited, the caller's array itself becomes the buffer, so the caller
			// must not change it while keys are read.
			if(pendingLength == 0)
			{
				inputBuffer = data;
				inputOffset = offset;
				inputLength = count;
				return true;
			}
			else
			{
				byte[] combined = new byte[inputLength + count];
				Buffer.BlockCopy(inputBuffer, inputOffset, combined, 0, inputLength);
				Buffer.BlockCopy(data, offset, combined, inputLength, count);
				inputBuffer = combined;
				inputOffset = 0;
				inputLength = combined.Length;
				// Returns true once enough bytes have arrived. Awaiting 3, a feed of 2 returns
				// false and leaves 1; a following feed of 1 returns true.
				if(count >= pendingLength)
				{
					pendingLength = 0;
					return true;
				}				
				else
				{
					pendingLength -= count;
					return false;
				}
			}
		}

		public int ReadKey()
		{
			// An ESC with fewer buffered bytes than the terminal's atomic sequence length is left
			// unread, and -1 tells the caller to feed more input first.
			if(PeekByte() == 27 && inputLength < terminal.GetAtomicSequenceLength())
			{
				pendingLength = terminal.GetAtomicSequenceLength();
				return -1;
			}

			int key = ReadByte();
			if(lineMode != 2)
				key = TranslateNewLine(key);

			key = terminal.TranslateControlCharacter(key);
			// For code 1200 the following keys are read through ReadKey, so they get the same
			// newline and control translation.
			if(key > 256 && key == 1200)
				key = ReadEscapeSequence(key);
			return key;
		}
		
		private int PeekByte()
		{
			if(inputLength == 0)
				return -1;
			return inputBuffer[inputOffset];
		}

		private int ReadByte()
		{
			if(inputLength == 0)
				return -1;

			byte value = inputBuffer[inputOffset++];
			inputLength --;
			return value;
		}

		/// <summary>
		/// Maps both CR and CR LF to a single LF, and consumes the LF only if it is already
		/// buffered.
		/// </summary>
		private int TranslateNewLine(int key)
		{
			if(key == (int)'\r')
			{
				if(inputLength > 0 && inputBuffer[inputOffset] == (int)'\n')
					ReadByte();
				return (int)'\n';
			}
			return key;
		}

		public void SendChar(char character)
		{
			SendByte((byte)character);
		}

		public void SendText(string text)
		{
			// ASCII encoding turns any non-ASCII character into '?'.
			SendBytes(System.Text.Encoding.ASCII.GetBytes(text));
		}

		public void SendLine(string text)
		{
			SendText(text);
			SendBytes(System.Text.Encoding.ASCII.GetBytes(GetNewLine()));
		}
		
		public void SendNewLine()
		{
			SendBytes(System.Text.Encoding.ASCII.GetBytes(GetNewLine()));
		}


		public void SendEraseScreen()
		{
			SendErase(1100);
		}

		public void SendEraseScreenDown()
		{
			SendErase(1101);
		}

		public void SendEraseLine()
		{
			SendErase(1103);
		}

		public void SendEraseLineEnd()
		{
			SendErase(1104);
		}

		public void SendEraseLineStart()
		{
			SendErase(1105);
		}

		public void SendEraseCharacters()
		{
			SendErase(1106);
		}

		private void SendErase(int eraseType)
		{
			SendBytes(terminal.GetEraseSequence(eraseType));
		}

		public void SendCursorMove(int direction, int count)
		{
			SendBytes(terminal.GetCursorMoveSequence(direction, count));
		}

		public void MoveCursorRight(int count)
		{
			SendCursorMove(1004, count);
		}

		public void MoveCursorLeft(int count)
		{
			SendCursorMove(1003, count);
		}

		public void MoveCursorUp(int count)
		{
			SendCursorMove(1001, count);
		}

		public void MoveCursorDown(int count)
		{
			SendCursorMove(1002, count);
		}

		public void SetCursorPosition(int row, int column)
		{
			int[] position = new int[2];
			position[0] = row;
			position[1] = column;			
			SendBytes(terminal.GetCursorPositioningSequence(position));
		}

		public void ResetCursorPosition()
		{
			SendBytes(terminal.GetCursorPositioningSequence(CursorOrigin));
		}

		public void SendSpecialKeyOne()
		{
			SendBytes(terminal.GetSpecialSequence(1051));
		}

		public void SendSpecialKeyTwo()
		{
			SendBytes(terminal.GetSpecialSequence(1052));
		}

		/// <summary>
		/// In mode 1, an LF that does not follow a CR gets a CR written before it, and a non-LF
		/// byte after a CR gets an LF written before it. The flag carries over between calls, so
		/// "a\nb" goes out with a CR LF pair, and a trailing CR gets its LF only when the next byte
		/// is sent.
		/// </summary>
		private byte[] TranslateOutputByte(byte value)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				if(lineMode == 1)
				{
					if(!lastWasCarriageReturn && value == (int)'\n')
						stream.WriteByte((byte)'\r');

					if(lastWasCarriageReturn && value != (int)'\n')
						stream.WriteByte((byte)'\n');

					stream.WriteByte(value);
					if(value == (int)'\r')
						lastWasCarriageReturn = true; 
					else
						lastWasCarriageReturn = false;
				}
				else
					stream.WriteByte(value);
				return stream.ToArray();
			}
		}

		public void SendByte(byte value)
		{
			byte[] bytes = TranslateOutputByte(value);
			channel.Write(bytes, 0, bytes.Length);
		}

		public void SendRawByte(int value)
		{
			SendByte((byte)value);
		}

		public void SendBytes(byte[] data)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				for(int i = 0; i < data.Length; i ++)
				{
					byte[] translated = TranslateOutputByte(data[i]);
					stream.Write(translated, 0, translated.Length);
				}
				byte[] output = stream.ToArray();
				channel.Write(output, 0, output.Length);
			}
		}
	
		public void SendCodes(int[] codes)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				for(int i = 0; i < codes.Length; i ++)
				{
					// Each code is cast to a byte, so only its low eight bits are sent.
					byte[] translated = TranslateOutputByte((byte)codes[i]);
					stream.Write(translated, 0, translated.Length);
				}
				byte[] output = stream.ToArray();
				channel.Write(output, 0, output.Length);
			}
		}

		public bool GetEnabledBell() { return bellEnabled; }
		public void SetEnabledBell(bool enabled) { bellEnabled = enabled; }

		public void RingBell()
		{
			if(bellEnabled)
				SendRawByte((int)'\a');
		}

		private int ReadEscapeSequence(int key)
		{
			if(key == 1200)
			{
				int[] sequence = new int[terminal.GetAtomicSequenceLength()];
				for(int i = 0; i < sequence.Length; i ++)
					sequence[i] = ReadKey();
				return terminal.TranslateEscapeSequence(sequence);
			}
			else
				return  1305;
		}

		public EnterpriseDT.Net.FtpServer.SFtp.Terminal GetTerminal() { return terminal; }
		public int GetRows() { return rows; }

		public int Columns { get {return columns;} }
	}
}
