using System;
using System.IO;
using System.Linq;
using B1CustomerPortal.Assets;
using Xunit;
using ZedCommon.Validation;

namespace Suite.Tests.Core
{
	public class ValidationAndAssetsTests
	{
		[Fact]
		public void ObjectValidationResult_OneInvalidOrANullObjectMakesItInvalid()
		{
			ObjectValidationResult result = new ObjectValidationResult();
			result.AddValidationResult(DefaultValidationResult.Valid);
			Assert.True(result.IsValid);
			result.AddValidationResult(DefaultValidationResult.Invalid);
			Assert.False(result.IsValid);
			Assert.Equal(2, result.ValidationResults.Count);

			ObjectValidationResult nullObject = new ObjectValidationResult { HasNullObject = true };
			nullObject.HasNullObject = false;
			Assert.False(nullObject.IsValid);
		}

		[Fact]
		public void AssetManager_ListsUploadsAndDeletesFilesOfADirectory()
		{
			string dir = Path.Combine(Path.GetTempPath(), "assets-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				AssetManager.UploadFile64(Path.Combine(dir, "b.txt"), "data:text/plain;base64," + Convert.ToBase64String(new byte[] { 65, 66 }));
				AssetManager.UploadFile64(Path.Combine(dir, "a.png"), Convert.ToBase64String(new byte[2048]));

				var assets = AssetManager.GetAssetsForDir(dir, "DOCS");
				Assert.Equal(new[] { "a.png", "b.txt" }, assets.Select(a => a.FileName));
				Assert.Equal(new[] { 0, 1 }, assets.Select(a => a.Index));
				Assert.Equal("image/png", assets[0].FileType);
				Assert.Equal("2 KB", assets[0].SizeInKB);
				Assert.Equal(2, assets[1].SizeInBytes);
				Assert.All(assets, a => Assert.Equal("DOCS", a.DirCode));

				AssetManager.DeleteFile(Path.Combine(dir, "b.txt"));
				Assert.Throws<Exception>(() => AssetManager.DeleteFile(Path.Combine(dir, "b.txt")));
				Assert.Single(AssetManager.GetAssetsForDir(dir, "DOCS"));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
			Assert.Throws<Exception>(() => AssetManager.GetAssetsForDir(dir, "DOCS"));
		}
	}
}
