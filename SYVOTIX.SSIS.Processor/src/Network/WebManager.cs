using System;
using System.IO;
using System.Net;
using System.Diagnostics;

namespace SYVOTIX.SSIS.Processor.Network
{
	public class WebManager
	{
		public static void OpenUrl(string url)
		{
			System.Diagnostics.Process.Start("IExplore.exe", url);
		}

		/// <summary>
		/// Returns null when the request or read fails; failures are only traced, never thrown.
		/// </summary>
		public static MemoryStream LoadImageFromUrl(string url)
		{
			WebRequest	 MyWebRequest = null;
			WebResponse  MyWebResponse = null;
			BinaryReader Reader = null;
			MemoryStream ImageStream = null;
			byte[] ImageData = null;

			try
			{
			 // Create a 'WebRequest' object for the specified url.  
                        MyWebRequest = WebRequest.Create(url);
			
			// Set the 'WebRequest' timeout for 5 seconds.
                        MyWebRequest.Timeout = 5000;
			
			//Create a 'WebResponse' object .The 'WebResponse' class is an abstract base class for receiving a response from a URI..
                        MyWebResponse = MyWebRequest.GetResponse();
			
			//Instantiate the 'BinaryReader' object.
			Reader = new BinaryReader(MyWebResponse.GetResponseStream());
			// Sized from the declared Content-Length, which is -1 when the server declares none,
			// and grown when more bytes come; the stream holds only the bytes read.
			ImageData = new byte[Math.Max(MyWebResponse.ContentLength * 2, 0)];
			byte[] bByte = new byte[1]; 
			int i=0;

			// Copies one byte per read until the response stream reports its end.
			while( Reader.Read(bByte,0,1) == 1 )
			{	
				if (i == ImageData.Length) Array.Resize(ref ImageData, i * 2 + 1);
				ImageData[i] = bByte[0] ;
				i ++ ;
			}
			ImageStream = new MemoryStream(ImageData, 0, i);
			}
			catch(Exception E)
			{
				Trace.WriteLine(E.Message);
			}
			finally
			{
				ImageData = null;
				if(Reader!=null)Reader.Close();
				MyWebRequest = null;
				MyWebResponse = null;
				Reader = null;
			}

			return ImageStream;
		}
	}
}
