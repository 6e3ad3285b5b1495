// Stand-in for the page's server script WWWScreenShot.php, which lies outside this project: it listens on
// 127.0.0.1 on a free port, takes the screenshot form that control posts and saves fileUpload as
// <fileName>.png in the folder it is given, answering an error status when a field is missing.
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class WWWScreenShot
{
	// Starts the server and returns its address, the page's appPath.
	public static string Start(string folder)
	{
		Directory.CreateDirectory(folder);
		var builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		builder.WebHost.UseUrls("http://127.0.0.1:0");
		var app = builder.Build();
		app.MapPost("/WWWScreenShot.php", async (HttpRequest request) =>
		{
			var form = await request.ReadFormAsync();
			var file = form.Files["fileUpload"];
			if (string.IsNullOrEmpty(form["fileName"]) || file == null)
				return Results.BadRequest("fileName and fileUpload are needed");
			using (var png = File.Create(Path.Combine(folder, form["fileName"] + ".png")))
				await file.CopyToAsync(png);
			return Results.Ok();
		});
		app.StartAsync().Wait();
		return app.Urls.First() + "/";
	}
}
