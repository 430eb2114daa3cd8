//Stand-in of the game's score server: listens on http://localhost:8080/, prints each posted form as
//one line with its fields decoded, and answers 200.
using System;
using System.IO;
using System.Linq;
using System.Net;

HttpListener listener = new HttpListener();
listener.Prefixes.Add("http://localhost:8080/");
listener.Start();
Console.WriteLine("Score server listening on http://localhost:8080/");
while(true) {
	HttpListenerContext context = listener.GetContext();
	string form = new StreamReader(context.Request.InputStream).ReadToEnd();
	Console.WriteLine(string.Join(", ", form.Split('&').Select(WebUtility.UrlDecode)));
	context.Response.StatusCode = 200;
	context.Response.Close();
}
