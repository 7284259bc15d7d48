using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using B1ServerEnabler.Config;
using B1ServerEnabler.Objects;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles the attachments of B1 (OATC/ATC1 entries and their files).
	/// </summary>
	/// <remarks>
	/// Valid URLs:
	/// POST [B1WebAPI]/{company}/attachment/uploadFile/{fileName}.aspx - the module has stored the posted file; returns its unique name.
	/// POST [B1WebAPI]/{company}/attachment[/{absEntry}].aspx - adds an entry (or a line to the entry) for an uploaded file: &lt;attachment&gt;&lt;fileName/&gt;&lt;fileExtension/&gt;&lt;/attachment&gt;.
	/// GET [B1WebAPI]/{company}/attachment/{absEntry}.aspx - the lines of the entry.
	/// GET [B1WebAPI]/{company}/attachment/{absEntry}/{line}.aspx - one line.
	/// GET [B1WebAPI]/{company}/attachment/{absEntry}/{line}/raw.aspx - the file itself.
	/// </remarks>
	public class AttachmentRequest : B1Request
	{
		public const string UPLOAD_TOKEN = "uploadFile";
		public const string RAW_TOKEN = "raw";

		private Attachment fileAttachment;

		/// <summary>
		/// Whether an uploaded file of this extension can become a B1 attachment line, which keeps
		/// the file name and its extension apart: the extension must not be empty.
		/// </summary>
		public static bool IsTypeExtensionSupported(string extension)
		{
			return !string.IsNullOrEmpty(extension) && extension != ".";
		}

		/// <summary>The attachments folder of the company (OADP).</summary>
		public static string GetAttachmentDirectoryfromSapB1(IQueryRunner queryRunner)
		{
			return queryRunner.GetAttachmentDirectory();
		}

		/// <summary>Whether the file itself is asked for (streamed by WriteFileAttachmentToResponse).</summary>
		public bool IsGetFileRequest
		{
			get { return HttpMethod == "GET" && Tokens.Length == 4 && RAW_TOKEN.Equals(Tokens[3], StringComparison.OrdinalIgnoreCase); }
		}

		public override string ProcessRequest()
		{
			IQueryRunner queryRunner = Runner.GetQueryRunner(Language);

			if (HttpMethod == "POST")
			{
				if (Tokens.Length > 1 && UPLOAD_TOKEN.Equals(Tokens[1], StringComparison.OrdinalIgnoreCase))
				{
					// The module has written the file and put <uniqueFileName> (or <error>) in the body.
					ProcessingSuccessful = DataXML != null && !DataXML.StartsWith("<error>");
					return DataXML;
				}

				int absEntry = Tokens.Length > 1 ? int.Parse(Tokens[1]) : -1;
				string tempDir = B1EnablerConfigManager.EnablerConfig.FilePaths.TempFilesDir;
				if (string.IsNullOrEmpty(tempDir))
				{
					tempDir = AppDomain.CurrentDomain.BaseDirectory + @"Attachments\";
				}

				int lineNum;
				UpdateResult result;
				using (ObjectRunner objectRunner = Runner.GetObjectRunner(Language))
				{
					result = objectRunner.UpdateAttachmentInfoFromXML(absEntry, DataXML, tempDir, GetAttachmentDirectoryfromSapB1(queryRunner), out lineNum);
				}
				return new XElement("attachmentUpdate", new XElement("absEntry", result.Result), new XElement("lineNum", lineNum)).ToString();
			}

			if (Tokens.Length < 2)
			{
				throw new InvalidURLException("URLs beginning with /attachment must be [/attachment/{absEntry}[/{line}[/raw]].aspx] for GET.  [" + RequestPath + "] is not valid.");
			}

			if (Tokens.Length == 3)
			{
				return queryRunner.GetAttachmentInfo(Tokens[1], Tokens[2]);
			}

			AttachmentInfo info = queryRunner.GetAttachmentInfo(int.Parse(Tokens[1]));
			if (IsGetFileRequest)
			{
				int line = int.Parse(Tokens[2]);
				fileAttachment = info.Attachments.FirstOrDefault(a => a.Line == line);
				if (fileAttachment == null)
				{
					throw new B1EnablerException("Attachment " + Tokens[1] + " has no line " + Tokens[2] + ".");
				}
				fileAttachment.FullFilePath = Path.Combine(fileAttachment.TargetPath, fileAttachment.FileName + "." + fileAttachment.FileExtension);
				return ToXml(fileAttachment).ToString();
			}

			return new XElement("attachmentInfo",
				new XElement("absEntry", info.AbsEntry),
				new XElement("attachments", info.Attachments.Select(ToXml))).ToString();
		}

		/// <summary>Streams the file that ProcessRequest found for a raw request.</summary>
		public void WriteFileAttachmentToResponse(HttpResponse response)
		{
			FileInfo fi = new FileInfo(fileAttachment.FullFilePath);
			response.ContentType = "application/octet-stream";
			response.AddHeader("content-disposition", "attachment;filename=\"" + fi.Name + "\"");
			response.AddHeader("content-length", fi.Length.ToString());
			response.TransmitFile(fi.FullName);
			response.Flush();
		}

		private static XElement ToXml(Attachment attachment)
		{
			return new XElement("attachment",
				new XElement("absEntry", attachment.AbsEntry),
				new XElement("lineNum", attachment.Line),
				new XElement("fileName", attachment.FileName),
				new XElement("fileExtension", attachment.FileExtension),
				new XElement("targetPath", attachment.TargetPath),
				new XElement("date", attachment.Date.ToString("yyyy-MM-dd")));
		}
	}
}
