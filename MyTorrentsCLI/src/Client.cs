/*
 * Runs command-line tests against torrent search engines loaded from MyTorrents.xml: it can list
 * the engines, search, print a raw search response, or log in. Main checks each argument against
 * prefix patterns and calls the matching helper. Each helper builds its own TorrentSearchEngine,
 * so no state carries over between commands.
 */
using System;
using Tortafen.TorrentSearch;
using System.Text.RegularExpressions;

namespace MyTorrentsCLI
{
	
	static class Client
	{
		
		public static void ListEngines()
		{
			
			TorrentSearchEngine tse = new TorrentSearchEngine("MyTorrents.xml");
			
			foreach (ITorrentSearch item in tse.Engines)
			{
				
				Console.WriteLine("Name: {0}", item.Name);
				// Prints True or False for whether an "Authentication.Method" key exists, not the
				// method itself.
				Console.WriteLine("Authentication: {0}", item.Parameters.ContainsKey("Authentication.Method"));
				
				foreach (String sort in item.SortMethods())
				{
					Console.WriteLine("\tSort: {0}", sort);
				}
				
			}
		}
		
		public static void SearchTest(String engine, String search, String sort)
		{
		
			Console.WriteLine("SearchTest: {0}:\"{1}\":{2}", engine, search, sort);
			
			TorrentSearchEngine tse = new TorrentSearchEngine("MyTorrents.xml");
			ITorrentSearch item = tse.Create(engine);

			TorrentMatchList matches = item.Search(search, sort, null);
			
			foreach (TorrentMatch match in matches)
			{
				// Dividing by 1024*1024 turns a byte count into megabytes, so 3145728 shows as
				// 3.00.
				Console.WriteLine("Found: {0} (Size:{1:F2} MB))", match.Title, match.Size/(1024*1024));
			}
			
		}
		
		public static void RawSearchTest(String engine, String search, String sort)
		{
			TorrentSearchEngine tse = new TorrentSearchEngine("MyTorrents.xml");
			ITorrentSearch item = tse.Create(engine);
			
			String data = item.RawSearch(search, sort, null);
			
			Console.WriteLine(data);
		}
		
		public static void LoginTest(String engine)
		{
			Console.WriteLine("LoginTest: {0}", engine);
			
			TorrentSearchEngine tse = new TorrentSearchEngine("MyTorrents.xml");
			ITorrentSearch item = tse.Create(engine);

			System.Net.HttpWebResponse response = item.Login();
			Console.WriteLine("Response: {0} - {1}", response.StatusCode, response.StatusDescription);
			for (int i = 0; i < response.Headers.Count; i++)
			{
				Console.WriteLine("Header Name:{0}, Value :{1}", response.Headers.Keys[i], response.Headers[i]);
			}
			// Closing the response releases its connection once the headers are printed.
			response.Close();
			
		}
		
		
		public static void Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("Usage: MyTorrentsCLI.exe    <command>\n\n");
				Console.WriteLine("Commands:");
				Console.WriteLine("List");
				Console.WriteLine("Search:TSE:SearchTerm:SortOrder");
				Console.WriteLine("RawSearch:TSE:SearchTerm:SortOrder");
				Console.WriteLine("Login:TSE");
			}
			else
			{
				
				foreach (String s in args)
				{
					
					// The pattern is anchored to the start but not the end, so "listall" also
					// lists the engines.
					Match m = Regex.Match(s, @"^list", RegexOptions.IgnoreCase);
					if (m.Success)
					{
						ListEngines();
					}

					// The first two groups are lazy, so "search:a:b:c:d" gives engine "a", term
					// "b" and sort "c:d". A search term therefore cannot contain a colon.
					m = Regex.Match(s, @"^search:(.*?):(.*?):(.*)", RegexOptions.IgnoreCase);
					if (m.Success)
					{
						SearchTest(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value);
					}

					m = Regex.Match(s, @"^rawsearch:(.*?):(.*?):(.*)", RegexOptions.IgnoreCase);
					if (m.Success)
					{
						RawSearchTest(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value);
					}
					
					// Everything after "login:" becomes the engine name, colons included.
					m = Regex.Match(s, @"^login:(.*)", RegexOptions.IgnoreCase);
					if (m.Success)
					{
						LoginTest(m.Groups[1].Value);
					}
					
				}
				
			}
			
		}
		
	}
}
