/*
 * Pulls readable text out of a hex-encoded annotation after a header whose length is read from the
 * buffer. Also splits long GUID strings into a 38-character GUID and the text after position 50.
 */
using System;
using System.Text;

namespace SYVOTIX.SSIS.Processor.Process
{
	public class Annotation
	{
		public string ParseAnnotation(string buffer)
		{
			int headerLength = CalculateHeaderLength(buffer);
			
			string Value = string.Empty;
			
			try
			{
				string temp = buffer.Substring(headerLength);
				short[] shorts = new short[(temp.Length / 4)+2];
				byte[] bytes    = new byte[(temp.Length / 2)+2];
				int pos = 0;

				while (temp.Length >=4 && pos<512)
				{
					String value = temp.Substring(0, 4);
					shorts[pos] = Int16.Parse(value, System.Globalization.NumberStyles.HexNumber);
					
					byte first = (byte)((shorts[pos]  & (0xFF00)) >> 8);
					byte last  = (byte)((shorts[pos]  & (0x00FF)));
					
					// A zero high byte with a non-zero low byte marks misaligned input, so the
					// window moves two hex digits and is read again.
					if ((first == 0x00) && (last != 0x00))
						temp = temp.Substring(2);
					else
					{
						// Kept pairs are stored high byte first and decoded as little-endian
						// UTF-16, so "4100" becomes "A"; the pos cap keeps at most 512 characters.
						if (((first > 0x1f) || (first == 0x0a) || (first == 0x0d)) && ((first < 0x7e) && (last < 0x7e)))
						{
							bytes[pos*2] = first;
							bytes[pos*2+1] = last;
							pos ++;
						}
						temp = temp.Substring(4);
					}
				}
				
				Value = Encoding.Unicode.GetString(bytes, 0, pos * 2);
				Value = Value.Replace("\r\n", "<br/>");				
			}
			catch
			{}
			
			return Value;
		}

		public string GetGuid(string longGuid)
		{
			if (!String.IsNullOrEmpty(longGuid) && longGuid.Length >= 38)
				return longGuid.Substring(0, 38);
			
			return string.Empty;
		}

		public string GetComponent(string longGuid)
		{
			if (!String.IsNullOrEmpty(longGuid) && longGuid.Length > 50)
				return longGuid.Substring(50);
			
			return string.Empty;
		}

		private int CalculateHeaderLength(string buffer)
		{
			// Reads one hex digit at index 85, so "A" gives 90 + 10 * 2 = 110. This runs outside
			// the try, so a shorter buffer throws to the caller.
			byte bindingsLength = byte.Parse(buffer.Substring(85,1),System.Globalization.NumberStyles.HexNumber);
			return 90 + bindingsLength * 2;
		}
	}
}
