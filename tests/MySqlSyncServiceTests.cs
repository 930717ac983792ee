/*
 * Tests start the sync service in-process through a small subclass that can reach its protected
 * start and stop hooks, after writing an APP_DATA\configBackup.ini for it. They then talk to it
 * over TCP port 1254 and read its daily error log. Each instance clears the logs, Backup and 7zip
 * folders first, and Dispose stops the host, so every test sees a fresh folder tree. A shell
 * script written as 7zip\7za.exe records or shapes what the service's archiver call sees.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace MySQLSync_Agent.Tests
{
	public class MySqlSyncServiceTests : IDisposable
	{
		/// <summary>
		/// Derives from the service only so that the tests can call OnStart and OnStop.
		/// </summary>
		private class Host : MySqlSyncService
		{
			public void Begin() { this.OnStart(new string[0]); }
			public void End() { this.OnStop(); }
		}

		private string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
		private Host host = new Host();

		public MySqlSyncServiceTests()
		{
			foreach (string folder in new string[] { "logs", "Backup", "7zip" })
			{
				if (Directory.Exists(this.baseDirectory + folder))
				{
					Directory.Delete(this.baseDirectory + folder, true);
				}
			}
		}

		public void Dispose()
		{
			this.host.End();
		}

		private void Start(string settings)
		{
			Directory.CreateDirectory(this.baseDirectory + "APP_DATA");
			File.WriteAllText(this.baseDirectory + "APP_DATA\\configBackup.ini", settings);
			this.host.Begin();
			// Start returns only once port 1254 is in the Listen state, so every request sent
			// after it finds the server bound.
			this.WaitFor(this.Listening);
		}

		private bool Listening()
		{
			return Array.Exists(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(), connection => connection.LocalEndPoint.Port == 1254 && connection.State == TcpState.Listen);
		}

		/// <summary>
		/// Polls every 50 ms and fails the assertion once 15 seconds have passed without the
		/// condition becoming true.
		/// </summary>
		private void WaitFor(Func<bool> condition)
		{
			DateTime deadline = DateTime.Now.AddSeconds(15);
			while (!condition())
			{
				Assert.True(DateTime.Now < deadline, "timed out");
				Thread.Sleep(50);
			}
		}

		private string Request(string text)
		{
			using (TcpClient client = new TcpClient("127.0.0.1", 1254))
			{
				client.ReceiveTimeout = 15000;
				NetworkStream stream = client.GetStream();
				byte[] bytes = Encoding.GetEncoding("windows-1254").GetBytes(text);
				stream.Write(bytes, 0, bytes.Length);
				// ReadToEnd returns only after the service closes the connection, so the whole
				// reply is one string; the 15-second receive timeout bounds a reply that never
				// ends.
				return new StreamReader(stream, Encoding.GetEncoding("windows-1254")).ReadToEnd();
			}
		}

		private string Fake7za(string script)
		{
			string path = this.baseDirectory + "7zip\\7za.exe";
			Directory.CreateDirectory(this.baseDirectory + "7zip");
			File.WriteAllText(path, "#!/bin/sh\n" + script + "\n");
			// Marks the script executable so the service can run it; the backslashes are turned
			// into forward slashes for the chmod path.
			Process.Start("chmod", "+x \"" + path.Replace('\\', '/') + "\"").WaitForExit();
			// The content is returned so a test can later check that the service left the script
			// unchanged.
			return File.ReadAllText(path);
		}

		private string LogPath()
		{
			DateTime today = DateTime.Today;
			// Month and day carry no leading zeros, so month 3 and day 5 give
			// log_error_<year>_3_5.txt.
			return this.baseDirectory + "logs\\log_error_" + today.Year + "_" + today.Month + "_" + today.Day + ".txt";
		}

		private string Log()
		{
			if (!File.Exists(this.LogPath()))
			{
				return "";
			}
			// Sharing for read, write and delete lets the log be read while the service still
			// holds it open.
			using (FileStream stream = new FileStream(this.LogPath(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			{
				return new StreamReader(stream).ReadToEnd();
			}
		}

		private int Count(string text, string part)
		{
			// Counts non-overlapping matches: for "abab" and "ab", (4 - 0) / 2 = 2. The part must
			// not be empty, because its length is the divisor.
			return (text.Length - text.Replace(part, "").Length) / part.Length;
		}

		[Fact]
		public void AnswersOnPortAfterStartAndAfterAResetClientAndFreesItAfterStop()
		{
			this.Start("HistoryList=shop\nTimeInterval=3600\nExpireDays=7\n");
			TcpClient reset = new TcpClient("127.0.0.1", 1254);
			// A zero linger time makes Close reset the connection, so the next request checks that
			// the listener survives a reset client.
			reset.LingerState = new LingerOption(true, 0);
			reset.Close();
			Assert.EndsWith("\nok", this.Request("request=durum\nok"));
			this.host.End();
			Assert.False(this.Listening());
		}

		[Fact]
		public void SettingsSkipCommentsAndLinesWithoutEqualsAndHidePass()
		{
			this.Start("# User=gizli\n; Pass=gizli\nesittirsiz satir\nUser=yedekci\nPass=gizli\nHistoryList=shop, ,crm\nTimeInterval=3600\nExpireDays=7\n");
			this.WaitFor(() => this.Log().Contains("crm  ----> "));
			string log = this.Log();
			Assert.Contains("Setting via configBackup.ini> User : yedekci", log);
			Assert.Contains("Setting via configBackup.ini> Pass : ****", log);
			Assert.DoesNotContain("gizli", log);
			Assert.Equal(2, this.Count(log, "Veri Tabanı : "));
			Assert.Contains("Veri Tabanı : shop", log);
		}

		[Fact]
		public void UnknownRequestGetsItsNameBack()
		{
			this.Start("HistoryList=shop\nTimeInterval=3600\nExpireDays=7\n");
			// The reply drops the trailing \r from the request name.
			Assert.Equal("durum\nok", this.Request("User=a\r\nrequest=durum\r\nok"));
		}

		[Fact]
		public void BackupRequestNeedsUserAndPassAndStopsAtFirstFailedDump()
		{
			string script = this.Fake7za("echo \"$@\" > \"${PWD}7zip/args\"");
			this.Start("User=yedekci\nPass=gi=zli\nHistoryList=shop,crm\nBackup=Gece\nTimeInterval=3600\nExpireDays=7\n");
			this.WaitFor(() => this.Log().Contains("crm  ----> "));
			Assert.Equal("error: Kullanıcı adı veya şifre hatalı\nok", this.Request("User=yedekci\nPass=gi\n=a\nok"));
			// The args file is rewritten on each script run, so the missing crm below shows that
			// no dump ran after the first one failed.
			Assert.StartsWith("error: 7za.exe çağrılırken sorun var : ", this.Request("User=yedekci\nPass=gi=zli\n=a_b-c d/..!\nok"));
			string arguments = File.ReadAllText(this.baseDirectory + "7zip\\args");
			Assert.Contains("-u gi=zli -pPath", arguments);
			// Characters other than letters, digits, _ and - are dropped from the requested name:
			// "a_b-c d/..!" becomes "a_b-cd".
			Assert.Contains("-xr!Geceshopa_b-cd" + DateTime.Now.Year, arguments);
			Assert.DoesNotContain("crm", arguments);
			Assert.Equal(script, File.ReadAllText(this.baseDirectory + "7zip\\7za.exe"));
		}

		[Fact]
		public void BackupRequestSucceedsDespiteMuchStderrAndEndsA7zaThatOutlivesTimeInterval()
		{
			// Backup=7zip/Gece puts the dumps, named after it, in the 7zip folder that each test clears.
			this.Fake7za("head -c 200000 /dev/zero >&2\nfor a; do case $a in -xr!*) n=${a#-xr!};; esac; done\nhead -c 2000 /dev/zero > \"$PWD${n%.\\*}\"\ncase \"$*\" in *uzun*) exec sleep 30;; esac");
			this.Start("User=yedekci\nPass=gizli\nHistoryList=shop\nBackup=7zip/Gece\nTimeInterval=2\nExpireDays=7\n");
			Assert.Equal("Backup Name: \nok", this.Request("User=yedekci\nPass=gizli\n=hizli\nok"));
			Assert.Equal("error: 7za.exe sürecı zamanaşımından dolayı sonlandırıldı\nok", this.Request("User=yedekci\nPass=gizli\n=uzun\nok"));
		}

		[Fact]
		public void ScheduledBackupRepeatsWithEmptyHistoryList()
		{
			this.Start("HistoryList=\nTimeInterval=1\nExpireDays=7\n");
			this.WaitFor(() => this.Count(this.Log(), "DB Backup Start") >= 2);
		}

		[Fact]
		public void ScheduledBackupRepeatsAndDeletesExpiredFiles()
		{
			Directory.CreateDirectory(this.baseDirectory + "Backup\\Gunluk");
			File.WriteAllText(this.baseDirectory + "Backup\\Gunluk\\eski.sql", "");
			File.SetLastWriteTime(this.baseDirectory + "Backup\\Gunluk\\eski.sql", DateTime.Now.AddDays(-3));
			File.WriteAllText(this.baseDirectory + "Backup\\Gunluk\\yeni.sql", "");
			File.SetLastWriteTime(this.baseDirectory + "Backup\\Gunluk\\yeni.sql", DateTime.Now.AddDays(-1));
			// With ExpireDays=2, the three-day-old file must be deleted and the one-day-old file
			// kept.
			this.Start("HistoryList=shop\nBackup=Gunluk\nTimeInterval=1\nExpireDays=2\n");
			this.WaitFor(() => this.Count(this.Log(), "shop  ----> ") >= 2);
			Assert.False(File.Exists(this.baseDirectory + "Backup\\Gunluk\\eski.sql"));
			Assert.True(File.Exists(this.baseDirectory + "Backup\\Gunluk\\yeni.sql"));
		}

		[Fact]
		public void LogGoesToDailyFile()
		{
			this.Start("HistoryList=shop\nTimeInterval=3600\nExpireDays=7\n");
			this.WaitFor(() => this.Log().Contains("TimeInterval : 3600"));
			Assert.StartsWith("Hata OluÅŸtu (", this.Log());
		}
	}
}
