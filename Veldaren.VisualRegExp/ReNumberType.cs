/*
 * A serializable enum of number kinds with explicit fixed member values.
 */
using System;

namespace Veldaren.VisualRegExp
{
	[Serializable()]
		internal enum ReNumberType
	{
		uDef = 30243,
		aFloat = 30244,
		aInt = 30245,
	}
}
