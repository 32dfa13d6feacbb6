/*
 * Groups integer and string constants in one sealed class that can't be instantiated, so they are
 * only read as Constants.Name. Because each is const, the compiler copies its value into every
 * place that uses it, and a changed value takes effect only where that code is recompiled. Many
 * names share one value, so code holding a plain int can't tell which name it came from.
 */
namespace NativeConstants
{
	/// <summary>
	/// Every member is a compile-time literal: there is no state, no method and no initialization
	/// order to respect.
	/// </summary>
	internal sealed class Constants
	{
		public const int ReadFlag = 1;
		public const int ProtocolSixteen = 16;
		/// <summary>
		/// ModeZero and VerifyNone are zero, so OR-ing them into a mask changes nothing; testing
		/// for them needs == rather than &amp;.
		/// </summary>
		public const int ModeZero = 0;
		public const int VerifyNone = 0;
		public const int CertificateSeven = 7;
		/// <summary>
		/// 65536 is 2 to the 16th (64 KiB); SegmentLimit, WindowLimit, SegmentSizeA, SegmentSizeC,
		/// SixtyFiveKCode and SixtyFiveKCodeAlt all hold it as separate constants, so editing one
		/// leaves the others unchanged.
		/// </summary>
		public const int SegmentLimit = 65536;
		public const int CipherThree = 3;
		public const int CipherFour = 4;
		public const int HashThree = 3;
		public const int EntityFive = 5;
		public const int HashOne = 1;
		public const int WindowLimit = 65536;
		public const int VerifyTypeSix = 6;
		public const int VerifyTypeEight = 8;
		/// <summary>
		/// The negative values here are 32-bit ints with the sign bit set, written in decimal; keep
		/// them typed as int, since reading them as uint or widening them differently changes how
		/// they compare.
		/// </summary>
		public const int ErrorCodeA = -2146893802;
		public const int VerifierTen = 10;
		/// <summary>
		/// Both limits are 655360, which is 10 × 65536.
		/// </summary>
		public const int VerifierLimit = 655360;
		public const int VerifierLimitAlt = 655360;
		public const int PolicyEleven = 11;
		public const int HandlerCode = 234;
		public const int NineteenCode = 19;
		public const int StateSeven = 7;
		public const int StateTwenty = 20;
		/// <summary>
		/// Each value from here through FlagTwo (16, 128, 8, 4, 32, 64, 2) is a distinct single
		/// bit, so any mix can be joined with | and tested with &amp; without overlap.
		/// </summary>
		public const int SixteenFlag = 16;
		public const int FlagOneTwentyEight = 128;
		public const int NameEight = 8;
		public const int FlagFour = 4;
		public const int FlagThirtyTwo = 32;
		public const int FlagSixtyFour = 64;
		public const int FlagTwo = 2;
		public const int StatusFour = 4;
		public const int PolicyOne = 1;
		public const int PolicyTwo = 2;
		public const int ResultZero = 0;
		public const int ErrorCodeB = -2146869244;
		public const int ErrorCodeC = -2146762487;
		public const int ErrorCodeD = -2146762483;
		public const int ErrorCodeE = -2146762486;
		public const int ErrorCodeF = -2146762480;
		public const int ErrorCodeG = -2146762495;
		public const int ErrorCodeH = -2146762494;
		public const int ErrorCodeI = -2146762490;
		public const int ErrorCodeJ = -2146869223;
		public const int ErrorCodeK = -2146762493;
		public const int ErrorCodeL = -2146762481;
		public const int ErrorCodeM = -2146885616;
		public const int ErrorCodeN = -2146885613;
		public const int ErrorCodeO = -2146762484;
		public const int ErrorCodeP = -2146762482;
		/// <summary>
		/// StatusFour, StatusFourAlt, StatusFourBeta and StatusFourGamma are all 4, and FlagOneAlt
		/// and FlagOneBeta are both 1; the suffixes give separate names, not separate values.
		/// </summary>
		public const int StatusFourAlt = 4;
		public const int FlagSixtyFourAlt = 64;
		public const int FlagOneAlt = 1;
		public const int ErrorCodeQ = -2146885627;
		public const int StatusFourBeta = 4;
		public const int FlagOneBeta = 1;
		public const int StatusFourGamma = 4;
		public const int SegmentSizeA = 65536;
		/// <summary>
		/// 262144 is 4 × 65536, i.e. 256 KiB.
		/// </summary>
		public const int SegmentSizeB = 262144;
		public const int SegmentSizeC = 65536;
		public const int TwoCodeA = 2;
		public const int OneCodeA = 1;
		public const int TwoCodeB = 2;
		public const int TwoCodeC = 2;
		public const int FiveCode = 5;
		public const int SixCode = 6;
		public const int OneCodeB = 1;
		public const int TwoCodeD = 2;
		public const int FourCode = 4;
		public const int EightCode = 8;
		public const int SevenCode = 7;
		/// <summary>
		/// SixteenCode through TwoKCode double at each step (16, 32, ..., 2048), one bit each.
		/// </summary>
		public const int SixteenCode = 16;
		public const int ThirtyTwoCode = 32;
		public const int SixtyFourCode = 64;
		public const int OneTwentyEightCode = 128;
		public const int TwoFiftySixCode = 256;
		public const int FiveTwelveCode = 512;
		public const int OneKCode = 1024;
		public const int TwoKCode = 2048;
		/// <summary>
		/// 3840 is 15 × 256, the union of bits 8 through 11 (256 + 512 + 1024 + 2048, i.e.
		/// TwoFiftySixCode | FiveTwelveCode | OneKCode | TwoKCode); value &amp; this keeps only
		/// those four bits.
		/// </summary>
		public const int MaskLowBytes = 3840;
		public const int ThirtyTwoKCode = 32768;
		public const int SixteenKCode = 16384;
		public const int TwoCodeE = 2;
		public const int SevenCodeAlt = 7;
		public const int SevenCodeBeta = 7;
		/// <summary>
		/// 458759 is 7 × 65536 + 7: 7 in the upper 16 bits and 7 in the lower 16.
		/// </summary>
		public const int MaskSevenCode = 458759;
		public const int FourCodeAlt = 4;
		public const int TwoCodeF = 2;
		public const int ZeroCodeA = 0;
		public const int ErrorCodeR = -2146893042;
		public const int ZeroCodeB = 0;
		public const int SixtyFourCodeAlt = 64;
		public const int EightCodeAlt = 8;
		public const int FourCodeBeta = 4;
		public const int SixteenCodeAlt = 16;
		public const int TwoFiftySixCodeAlt = 256;
		public const int SixteenKCodeAlt = 16384;
		public const int ThirtyTwoKCodeAlt = 32768;
		public const int SixteenKCodeBeta = 16384;
		/// <summary>
		/// 590610 splits into 9 in the upper 16 bits and 786 in the lower; MaskCodeB (590624 = 9 ×
		/// 65536 + 800), MaskCodeC (801) and MaskCodeD (791) share the same upper part.
		/// </summary>
		public const int MaskCodeA = 590610;
		public const int TwoCodeG = 2;
		public const int ZeroCodeC = 0;
		public const int SixteenCodeBeta = 16;
		public const int EightyNineCode = 89;
		public const int OneCodeC = 1;
		public const int ErrorCodeS = -2146893032;
		public const int ErrorCodeT = -2146893018;
		public const int MaskCodeB = 590624;
		public const int ErrorCodeU = -2146893048;
		public const int ZeroCodeD = 0;
		public const int FiveCodeAlt = 5;
		public const int FourCodeGamma = 4;
		public const int SixCodeAlt = 6;
		public const int SevenCodeGamma = 7;
		public const int OneCodeD = 1;
		public const int MaskCodeC = 590625;
		public const int OneCodeE = 1;
		public const int MaskCodeD = 590615;
		public const int EightCodeBeta = 8;
		public const int FourCodeDelta = 4;
		public const int SixteenCodeGamma = 16;
		public const int ThirtyTwoKCodeBeta = 32768;
		public const int TwoFiftySixCodeBeta = 256;
		public const int SixtyFiveKCode = 65536;
		public const int OneCodeF = 1;
		public const int NineCode = 9;
		public const int OneCodeG = 1;
		public const int TwentyFourCode = 24;
		/// <summary>
		/// -268435456 has bits 28 through 31 set, so it prints as negative; it equals
		/// MaskBitTwentyEight | MaskBitTwentyNine | MaskBitThirty | MaskSignBit.
		/// </summary>
		public const int MaskHighNibble = -268435456;
		/// <summary>
		/// MaskCodeE is 16384 + 8192 (bits 13 and 14); MaskCodeF is 1024 + 512 (bits 9 and 10).
		/// </summary>
		public const int MaskCodeE = 24576;
		public const int MaskCodeF = 1536;
		public const int FourteenCode = 14;
		public const int FifteenCode = 15;
		public const int SixteenCodeDelta = 16;
		public const int OneCodeH = 1;
		public const int CodePage26126 = 26126;
		public const int CodePage26127 = 26127;
		public const int CodePage26128 = 26128;
		public const int CodePage43522 = 43522;
		public const int CodePage43521 = 43521;
		public const int CodePage41984 = 41984;
		public const int OneCodeI = 1;
		public const int EightCodeGamma = 8;
		public const int OneCodeJ = 1;
		public const int ErrorCodeV = -2146893809;
		public const int OneCodeK = 1;
		public const int SevenCodeDelta = 7;
		/// <summary>
		/// MaskCodeG is 32768 + 8192 (bits 15 and 13); MaskCodeH is 2048 + 512 (bits 11 and 9).
		/// </summary>
		public const int MaskCodeG = 40960;
		public const int MaskCodeH = 2560;
		public const int TwoCodeH = 2;
		public const int OneKCodeAlt = 1024;
		public const int ZeroCodeE = 0;
		public const int NineCodeAlt = 9;
		public const int ThreeCode = 3;
		public const int CodePage26115 = 26115;
		public const int OneCodeL = 1;
		public const int TwentyTwoCode = 22;
		public const int SevenCodeEpsilon = 7;
		public const int TwoKCodeAlt = 2048;
		public const int SeventeenCode = 17;
		public const int OneCodeM = 1;
		public const int TwoCodeI = 2;
		public const int OneCodeN = 1;
		public const int CodePage26129 = 26129;
		public const int CodePage26113 = 26113;
		public const int CodePage26114 = 26114;
		public const int CodePage26625 = 26625;
		public const int OneCodeO = 1;
		public const int FourCodeEpsilon = 4;
		public const int FiveCodeBeta = 5;
		public const int SixtyFourCodeBeta = 64;
		public const int ThirtyTwoCodeAlt = 32;
		public const int SixteenCodeEpsilon = 16;
		public const int EightCodeDelta = 8;
		public const int FourCodeZeta = 4;
		public const int EightyThreeCode = 83;
		public const int EightyFourCode = 84;
		public const int TwoCodeJ = 2;
		public const int MaskCodeI = 524288;
		public const int EightCodeEpsilon = 8;
		public const int ThreeCodeAlt = 3;
		public const int OneCodeP = 1;
		public const int TwoCodeK = 2;
		public const int ThreeCodeBeta = 3;
		public const int ZeroCodeF = 0;
		public const int TwentyCode = 20;
		public const int SixtyFourCodeGamma = 64;
		public const int SixtyFourCodeDelta = 64;
		public const int ThirtyTwoKCodeGamma = 32768;
		public const int ZeroCodeG = 0;
		public const int OneCodeQ = 1;
		/// <summary>
		/// The ThirtyTwoKPlus values all have bit 15 (32768) set and differ only in the low bits;
		/// for example 32769 &amp; 32767 gives 1.
		/// </summary>
		public const int ThirtyTwoKPlusOne = 32769;
		public const int TwoCodeL = 2;
		public const int OneCodeR = 1;
		public const int FourCodeEta = 4;
		public const int SixtyFourCodeEpsilon = 64;
		public const int EightCodeZeta = 8;
		public const int ThirtyTwoKPlusEight = 32776;
		public const int TwelveCode = 12;
		public const int TwelveCodeAlt = 12;
		public const int OneCodeS = 1;
		public const int SixteenCodeZeta = 16;
		public const int OneCodeT = 1;
		public const int TwoCodeM = 2;
		public const int FourCodeTheta = 4;
		public const int FiveCodeGamma = 5;
		public const int SixCodeBeta = 6;
		public const int SevenCodeZeta = 7;
		public const int EightCodeTheta = 8;
		public const int NineCodeBeta = 9;
		/// <summary>
		/// SixtyFiveKCodeAlt through NineEightThreeKCode are 1, 2, 4, 5, 6, 7, 8, 9 and 15 times
		/// 65536, small numbers moved into the upper 16 bits; for example 327680 &gt;&gt; 16 gives
		/// back 5.
		/// </summary>
		public const int SixtyFiveKCodeAlt = 65536;
		public const int OneThirtyOneKCode = 131072;
		public const int TwoSixtyTwoKCode = 262144;
		public const int ThreeTwentySevenKCode = 327680;
		public const int ThreeNineTwoKCode = 393216;
		public const int FourFiveTwoKCode = 458752;
		public const int FiveTwentyFourKCode = 524288;
		public const int FiveEightNineKCode = 589824;
		public const int FifteenCodeAlt = 15;
		public const int NineEightThreeKCode = 983040;
		public const int TwoCodeN = 2;
		/// <summary>
		/// MaskCodeJ is 2 × 65536 + 7 and MaskCodeK is 8 × 65536 + 7, pairing an upper value with 7
		/// in the low 16 bits.
		/// </summary>
		public const int MaskCodeJ = 131079;
		public const int EightCodeIota = 8;
		public const int MaskCodeK = 524295;
		public const int ThreeCodeGamma = 3;
		public const int ElevenCode = 11;
		public const int TwentyFourCodeAlt = 24;
		public const int TwentyFourCodeBeta = 24;
		public const int SixCodeGamma = 6;
		public const int SixCodeDelta = 6;
		public const int OneCodeU = 1;
		public const int TwelveCodeBeta = 12;
		public const int FourCodeIota = 4;
		public const int ThirtyTwoCodeBeta = 32;
		public const int FourKCode = 4096;
		public const int TwoCodeO = 2;
		public const int ThirtyTwoKPlusTwo = 32770;
		public const int ThreeCodeDelta = 3;
		public const int FourCodeKappa = 4;
		public const int ThirtyTwoKPlusThree = 32771;
		public const int ThirtyTwoKPlusFour = 32772;
		/// <summary>
		/// These are 2 to the 28th, 29th and 30th, one bit each.
		/// </summary>
		public const int MaskBitTwentyEight = 268435456;
		public const int MaskBitTwentyNine = 536870912;
		public const int MaskBitThirty = 1073741824;
		/// <summary>
		/// Equal to int.MinValue, bit 31 alone; negating it in unchecked code gives the same value
		/// back.
		/// </summary>
		public const int MaskSignBit = -2147483648;
		public const int SixtyFourCodeZeta = 64;
		public const int OneTwentyEightCodeAlt = 128;
		public const int TwoFiftySixCodeGamma = 256;
		public const int OneCodeV = 1;
		public const int FourCodeLambda = 4;
		public const int ThirteenCode = 13;
		public const int ElevenCodeAlt = 11;
		public const int TwelveCodeGamma = 12;
		public const int FourteenCodeAlt = 14;
		public const int TwelveCodeDelta = 12;
		public const int CodePage26124 = 26124;
		public const int SixtyFourCodeTheta = 64;
		public const string OidCommonName = "2.5.4.3";
		public const string OidEmailAddress = "1.2.840.113549.1.9.1";
		public const string OidOrganization = "2.5.4.10";
		/// <summary>
		/// A GUID as text in brace form; it must be parsed, for example with new
		/// Guid(GuidInterface), before it can be compared as a Guid value.
		/// </summary>
		public const string GuidInterface = "{48959A69-B181-4cdd-B135-7565701307C5}";

		/// <summary>
		/// With the class sealed and this constructor private, no instance or subclass can exist;
		/// only the constants are reachable.
		/// </summary>
		private Constants()
		{
		}
	}
}
