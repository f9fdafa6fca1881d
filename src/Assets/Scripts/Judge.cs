/*
 * Declares a three-value enum whose default, value 0, is Miss.
 */
using UnityEngine;

public enum Judge {
	Miss,
	Good,
	Cool
}
