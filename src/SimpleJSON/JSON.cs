/*
 * Defines enums for JSON node kinds and the text output layout.
 */
using System;

namespace SimpleJSON
{
	public enum JSONNodeType
	{
		Array = 1,
		Object = 2,
		String = 3,
		Number = 4,
		NullValue = 5,
		Boolean = 6,
		None = 7,
		/// <summary>
		/// Custom is set apart from the sequential kinds by an explicit value.
		/// </summary>
		Custom = 0xFF,
	}
	public enum JSONTextMode
	{
		Compact,
		Indent
	}
	
}
