/*
 * Signals a malformed HEX line. Because it derives from FormatException, callers that catch
 * FormatException handle it too.
 */
using System;

namespace PelroLia.HexFile
{
	public class HexConverterException : FormatException
	{
		public HexConverterException()
		{
		}

		public HexConverterException(string message)
			: base(message)
		{
		}

		public HexConverterException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
