/*
 * Reads and writes single bits and fixed-width unsigned integers in a byte array, numbering bits
 * from the low bit of byte 0 upward; integers are stored most significant bit first at the lowest
 * position.
 */
using UnityEngine;
using System;

public static class BitArrayUtil {
	// numbers
	// 1,2,4,8,16,32,64,...
	private	static readonly	byte[]		theBitTableP = {1, 2, 4, 8, 16, 32, 64, 128};
	/// <summary>
	/// Complements of the single-bit masks, used with &amp; to clear one bit.
	/// </summary>
	private	static readonly	byte[]		theBitTableN = {254, 253, 251, 247, 239, 223, 191, 127};

	public static void SetBit(byte[] theByteArrey, int thePosition, bool theValue) {
		// Position 11 is byte 1, bit 3, which is mask 8.
		int thePointer = thePosition / 8;
		int theRemind = thePosition % 8;
		if (thePointer < theByteArrey.Length) {
			if (theValue) {
				theByteArrey[thePointer] |= theBitTableP[theRemind];
			} else {
				theByteArrey[thePointer] &= theBitTableN[theRemind];
			}
		} else {
			throw new IndexOutOfRangeException("Set position out of range.");
		}
	}

	public static bool GetBit(byte[] theByteArrey, int thePosition) {
		bool ret = false;
		int thePointer = thePosition / 8;
		int theRemind = thePosition % 8;
		if (thePointer < theByteArrey.Length) {
			ret = 0 < (theByteArrey[thePointer] & theBitTableP[theRemind]);
		} else {
			throw new IndexOutOfRangeException("Get position out of range.");
		}
		return ret;
	}

	public static void SetInt(byte[] theByteArrey, int thePosition, int theLength, int theValue) {
		int maxCount = thePosition + theLength -1;
		for (int i = 0; i < theLength; i++) {
			// Writes from the last position backward, low bit first. For example, 5 in 4 bits at 0
			// sets positions 1 and 3, which reads forward as 0101. Bits above theLength are
			// dropped.
			SetBit(theByteArrey, maxCount - i, 0 < (theValue % 2));
			theValue /= 2;
		}
	}

	public static int GetInt(byte[] theByteArrey, int thePosition, int theLength) {
		int ret = 0;
		// Reads forward and doubles before each bit, so it recovers what SetInt wrote at the same
		// position and length.
		for (int i = 0; i < theLength; i++) {
			ret *= 2;
			if (GetBit(theByteArrey, thePosition + i)) {
				ret++;
			}
		}
		return ret;
	}

}
