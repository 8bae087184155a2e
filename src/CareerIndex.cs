/*
 * Bit flags that combine, so Hammer | Sword is 0x5.
 */
using UnityEngine;

[System.Flags]
public enum CareerIndex{
	None = 0x0,
	Hammer = 0x1,
	Magic = 0x2,
	Sword = 0x4,
}
