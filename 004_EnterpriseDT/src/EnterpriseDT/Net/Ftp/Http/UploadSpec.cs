/*
 * Holds a file's bytes with the file name and form field name used to upload it; values are given
 * directly or read from a file on disk.
 */
using System.IO;

namespace EnterpriseDT.Net.Ftp.Http
{
	/// <summary>
	/// Contents and names of a file to be uploaded in a form field.
	/// </summary>
	public struct UploadSpec
	{
		private byte[] contents;

		private string fileName;

		private string fieldName;

		public byte[] Contents
		{
			get
			{
				return this.contents;
			}
			set
			{
				this.contents = value;
			}
		}

		public string FileName
		{
			get
			{
				return this.fileName;
			}
			set
			{
				this.fileName = value;
			}
		}

		public string FieldName
		{
			get
			{
				return this.fieldName;
			}
			set
			{
				this.fieldName = value;
			}
		}

		public UploadSpec(byte[] contents, string fileName, string fieldName)
		{
			this.contents = contents;
			this.fileName = fileName;
			this.fieldName = fieldName;
		}

		public UploadSpec(string pathname, string fieldName)
		{
			// FileMode.Open throws if the file does not exist; the using block closes the stream
			// once the bytes are read.
			using (FileStream fs = new FileStream(pathname, FileMode.Open))
			{
				byte[] contents = new byte[fs.Length];
				fs.Read(contents, 0, contents.Length);
				this.contents = contents;
			}
			// Only the last path component is kept, e.g. "C:\data\a.txt" gives "a.txt".
			this.fileName = Path.GetFileName(pathname);
			this.fieldName = fieldName;
		}
	}
}
