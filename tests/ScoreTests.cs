/*
 * Plays a short song and checks what it uploads. A free loopback port is found by binding a
 * TcpListener to port 0, the uploader's url is pointed at it, and an HttpListener on a background
 * task reads one posted form.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class ScoreTests {
	[Theory]
	[InlineData("", "name=Tester&score=2519&combo=1&misses=1&song=Song")]
	[InlineData("godmode=true", null)]
	[InlineData("perfectplay=yes", null)]
	public void SubmitPostsTheResultUnlessCheatedAndReturnsToTheMenu(string config, string expected) {
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		UnityScoreUploader.url = "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
		// Stopping frees the port so the HttpListener can take it.
		free.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(UnityScoreUploader.url);
		listener.Start();
		Task<string> posted = Task.Run(() => {
			HttpListenerContext context = listener.GetContext();
			string form = new StreamReader(context.Request.InputStream).ReadToEnd();
			context.Response.Close();
			return form;
		});

		Song.Play("1.0 Q\n3.5 type Tester\n4 click Submit and return\n5 click Return", new[] { 1000, 60, 2000, 62 }, config);

		// With no request within one second, the result is null, as the cheated configs expect.
		Assert.Equal(expected, posted.Wait(1000) ? posted.Result : null);
		//The menu ends the run: Submit where it is shown, else Return
		Assert.Equal(expected != null ? 4.0f : 5.0f, Time.time);
		listener.Close();
	}
}
