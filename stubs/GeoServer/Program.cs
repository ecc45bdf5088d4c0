// A plain stand-in of the freegeoip geolocation service, written for running the game's scripts outside Unity.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// Answers GET /json/, also as a proxy's absolute URI, with the country code; anything else 404.
public class Program {
	public static void Main(string[] args) {
		TcpListener listener = Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 8080);
		Console.WriteLine("GeoServer (" + args[0] + ") listening on http://" + listener.LocalEndpoint + "/json/");
		Thread.Sleep(-1);
	}

	public static TcpListener Start(string countryCode, int port) {
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() => {
			try {
				while (true) {
					TcpClient client = listener.AcceptTcpClient();
					ThreadPool.QueueUserWorkItem(_ => Serve(client, countryCode));
				}
			} catch { } // Stop() ends the loop
		}) { IsBackground = true }.Start();
		return listener;
	}

	static void Serve(TcpClient client, string code) {
		using (client) try {
			client.ReceiveTimeout = 5000;
			StreamReader reader = new StreamReader(client.GetStream());
			string[] line = (reader.ReadLine() ?? "").Split(' ');
			while (reader.ReadLine() is string header && header != "") { }
			// Resolving against a base gives the path of "/json/" and "http://host/json/" alike.
			bool ok = line.Length > 2 && line[0] == "GET" && Uri.TryCreate(new Uri("http://x"), line[1], out Uri uri) && uri.AbsolutePath == "/json/";
			string body = ok ? "{\"country_code\":\"" + code + "\"}" : "Not Found";
			client.GetStream().Write(Encoding.UTF8.GetBytes("HTTP/1.1 " + (ok ? "200 OK" : "404 Not Found")
				+ "\r\nContent-Type: " + (ok ? "application/json" : "text/plain") + "\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body)
				+ "\r\nConnection: close\r\n\r\n" + body));
		} catch { } // a broken request just closes
	}
}
