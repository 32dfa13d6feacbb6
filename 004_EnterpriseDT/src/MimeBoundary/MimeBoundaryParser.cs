/*
 * Scans a MIME body for a delimiter line made of CR LF, one or more dashes and the boundary bytes,
 * writing everything before it to an output stream. ProcessChunk can be called repeatedly with
 * successive chunks, because the match state, the boundary position and the held-back bytes live
 * in fields and carry across calls. Bytes that might begin a delimiter are held in _saved and
 * written out only once the match fails; after a full match they are not written. When the line
 * after the boundary ends, ProcessChunk returns the index of the first byte of the next section,
 * and IsFinalPart reports whether the delimiter was the closing one ending in dashes.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace MimeBoundary
{
    internal class MimeBoundaryParser
    {
        /// <summary>
        /// Bytes compared after the dash run; the dashes themselves are matched separately.
        /// </summary>
        byte[] _boundary;
        enum State { Data, FoundCR, FoundCRLF, FoundLeadingDash, MatchingBoundary, MatchedBoundary, FoundTrailingDash, NonFinalPart, FinalPart };
        State _state;
        /// <summary>
        /// Position in _boundary of the next byte to compare.
        /// </summary>
        int _index;
        /// <summary>
        /// Holds the partially matched delimiter bytes, starting with the CR.
        /// </summary>
        byte[] _saved = new byte[256];
        int _saved_length;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MimeBoundaryParser(byte[] b)
        {
            _boundary = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int ProcessChunk(byte[] buffer, int offset, int len, Stream out_stm)
        {
            // The loop variable lives outside the loop so its final value can be returned.
            int i = offset;
            for (; i < offset + len; i++)
            {
                byte b = buffer[i];
                // A CR before a full match always starts a new candidate delimiter; any run
                // already held is a failed match and is flushed first so no data is lost.
                if ((b == 13) && _state < State.MatchedBoundary)
                {
                    if (_state != State.Data)
                    {
                        out_stm.Write(_saved, 0, _saved_length);
                        _saved_length = 0;
                    }
                    _state = State.FoundCR;
                    _index = 0;
                }
                else
                {
                    switch (_state)
                    {
                        case State.FoundCR:
                            _state = (b == 10) ? State.FoundCRLF : State.Data;
                            break;
                        case State.FoundCRLF:
                            _state = (b == '-') ? State.FoundLeadingDash : State.Data;
                            break;
                        case State.FoundLeadingDash:
                            // The boundary's first byte is tested before '-', so extra dashes keep
                            // the state here, but a boundary that itself starts with '-' begins
                            // matching at the second dash.
                            if (b == _boundary [0])
                            {
                                _index = 1;
                                _state = State.MatchingBoundary;
                            }
                            else if (b == '-')
                            {
                                break;
                            }
                            else
                            {
                                _state = State.Data;
                                _index = 0;
                            }
                            break;
                        case State.MatchingBoundary:
                            if (b == _boundary [_index])
                            {
                                _index++;
                                if (_index >= _boundary.Length)
                                {
                                    _state = State.MatchedBoundary;
                                }
                            }
                            else
                            {
                                _state = State.Data;
                                _index = 0;
                            }
                            break;
                        // '-' marks the closing delimiter and CR or LF another part; any other
                        // byte leaves the state unchanged.
                        case State.MatchedBoundary:
                            if (b == '-')
                            {
                                _state = State.FoundTrailingDash;
                            }
                            else if (b == 10 || b == 13)
                            {
                                _state = State.NonFinalPart;
                            }
                            break;
                        case State.FoundTrailingDash:
                            // Any byte other than a dash, CR included, ends the closing dashes.
                            if (b != '-')
                            {
                                _state = State.FinalPart;
                            }
                            break;
                        case State.NonFinalPart:
                            // Line-ending bytes after the delimiter are skipped; the first other
                            // byte is neither written nor consumed, and its index is returned.
                            if (b == 10 || b == 13)
                            {
                                break;
                            }
                            return i;
                        case State.FinalPart:
                            if (b == 10 || b == 13)
                            {
                                break;
                            }
                            return i;
                    }
                }

                // In plain data bytes go straight out. Otherwise the byte is held, and if this
                // byte ended a partial match the held run is flushed: for "\r\nX" the CR and LF
                // are held and "\r\nX" is written when X arrives.
                if (_state == State.Data && _saved_length == 0)
                {
                    out_stm.WriteByte(b);
                }
                else
                {
                    // Caps the held run: at 254 bytes the match is abandoned and the 255 bytes are
                    // written as data, keeping within the 256-byte buffer.
                    if (_saved_length == 254)
                    {
                        _state = State.Data;
                        _index = 0;
                    }
                    _saved [_saved_length++] = b;
                    if (_state == State.Data)
                    {
                        out_stm.Write(_saved, 0, _saved_length);
                        _saved_length = 0;
                    }
                }
            }

            // No delimiter ended inside the chunk, so every byte up to offset + len was consumed.
            return i;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsFinalPart()
        {
            // True only after a closing delimiter with trailing dashes has been seen.
            return _state == State.FinalPart;
        }
    }
}
