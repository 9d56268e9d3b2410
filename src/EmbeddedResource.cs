/*
 * Reads resources embedded in the running assembly, either as raw bytes, as an open stream, or
 * after Deflate decompression, and decodes the byte forms as UTF-8 text. Each method builds the
 * manifest name from the same namespace prefix. The text and deflated-byte methods build on
 * GetBytes and GetDeflatedStream.
 */
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace PelroLia
{
	internal static class EmbeddedResource
	{
		public static byte[] GetBytes(string resourceName)
		{
			var assembly = Assembly.GetExecutingAssembly();
			// Manifest resource names here are the prefix "PelroLia.Resources." plus the given
			// name, so "key.txt" is looked up as "PelroLia.Resources.key.txt".
			string fileName = "PelroLia.Resources." + resourceName;

			using (Stream resFilestream = assembly.GetManifestResourceStream(fileName))
			{
				// проверка потока
				if (resFilestream == null)
				{
					// A missing resource yields null rather than an exception.
					return null;
				}

				// перекачка
				var data = new byte[resFilestream.Length];
				// The buffer is sized from the stream length and filled with one Read call.
				resFilestream.Read(data, 0, data.Length);
				return data;
			}
		}

		public static Stream GetStream(string resourceName)
		{
			var assembly = Assembly.GetExecutingAssembly();
			string fileName = "PelroLia.Resources." + resourceName;

			// The caller owns the returned stream and must dispose it; it is null when no resource
			// has that name.
			return assembly.GetManifestResourceStream(fileName);
		}

		public static MemoryStream GetDeflatedStream(string resourceName)
		{
			var assembly = Assembly.GetExecutingAssembly();
			string fileName = "PelroLia.Resources." + resourceName;

			// The output stream is returned to the caller, who disposes it.
			var output = new MemoryStream();
			using (Stream stream = assembly.GetManifestResourceStream(fileName))
			{
				// проверка потока
				if (stream == null)
				{
					return null;
				}

				using (var decompress = new DeflateStream(stream, CompressionMode.Decompress))
				{
					// Decompressed data is copied in 102400-byte chunks until Read returns 0.
					var buffer = new byte[102400];
					int read;
					while ((read = decompress.Read(buffer, 0, buffer.Length)) > 0)
					{
						output.Write(buffer, 0, read);
					}
				}
			}

			// Rewinds to the start, because writing left the position at the end.
			output.Seek(0, SeekOrigin.Begin);
			return output;
		}

		public static byte[] GetBytesDeflated(string resourceName)
		{
			using (var output = GetDeflatedStream(resourceName))
			{
				// The null-conditional passes on the null from a missing resource; ToArray copies
				// all bytes whatever the position.
				return output?.ToArray();
			}
		}

		public static string GetText(string resourceName)
		{
			byte[] bytes = GetBytes(resourceName);
			return Encoding.UTF8.GetString(bytes);
		}

		public static string GetTextDeflated(string resourceName)
		{
			byte[] bytes = GetBytesDeflated(resourceName);
			return Encoding.UTF8.GetString(bytes);
		}
	}
}
