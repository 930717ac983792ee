using System;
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
			this.WaitFor(this.Listening);
		}

		private bool Listening()
		{
			return Array.Exists(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(), connection => connection.LocalEndPoint.Port == 1254 && connection.State == TcpState.Listen);
		}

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
				NetworkStream stream = client.GetStream();
				byte[] bytes = Encoding.GetEncoding("windows-1254").GetBytes(text);
				stream.Write(bytes, 0, bytes.Length);
				return new StreamReader(stream, Encoding.GetEncoding("windows-1254")).ReadToEnd();
			}
		}

		private string LogPath()
		{
			DateTime today = DateTime.Today;
			return this.baseDirectory + "logs\\log_error_" + today.Year + "_" + today.Month + "_" + today.Day + ".txt";
		}

		private string Log()
		{
			if (!File.Exists(this.LogPath()))
			{
				return "";
			}
			using (FileStream stream = new FileStream(this.LogPath(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			{
				return new StreamReader(stream).ReadToEnd();
			}
		}

		private int Count(string text, string part)
		{
			return (text.Length - text.Replace(part, "").Length) / part.Length;
		}

		[Fact]
		public void AnswersOnPortAfterStartAndFreesItAfterStop()
		{
			this.Start("HistoryList=shop\nTimeInterval=3600\nExpireDays=7\n");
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
			Assert.Equal("durum\nok", this.Request("User=a\r\nrequest=durum\r\nok"));
		}

		[Fact]
		public void BackupRequestNamesFirstDumpAndReportsItsFailure()
		{
			Directory.CreateDirectory(this.baseDirectory + "7zip");
			this.Start("HistoryList=shop,crm\nBackup=Gece\nTimeInterval=3600\nExpireDays=7\n");
			this.WaitFor(() => this.Log().Contains("crm  ----> "));
			Assert.Equal("error: \nok", this.Request("=a_b-c d/..!\nok"));
			string script = File.ReadAllText(this.baseDirectory + "7zip\\7za.exe");
			Assert.Contains("-xr!Geceshopa_b-cd" + DateTime.Now.Year, script);
			Assert.DoesNotContain("crm", script);
		}

		[Fact]
		public void ScheduledBackupRepeatsAndDeletesExpiredFiles()
		{
			Directory.CreateDirectory(this.baseDirectory + "Backup\\Gunluk");
			File.WriteAllText(this.baseDirectory + "Backup\\Gunluk\\eski.sql", "");
			File.SetLastWriteTime(this.baseDirectory + "Backup\\Gunluk\\eski.sql", DateTime.Now.AddDays(-3));
			File.WriteAllText(this.baseDirectory + "Backup\\Gunluk\\yeni.sql", "");
			File.SetLastWriteTime(this.baseDirectory + "Backup\\Gunluk\\yeni.sql", DateTime.Now.AddDays(-1));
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
