/*
 * Runs as a Windows service that backs up a configured list of databases by launching 7za.exe,
 * both on a timer and on request over TCP. StartService first loads APP_DATA\configBackup.ini into
 * the fields, then starts two threads. Listen accepts one connection at a time on port 1254 and
 * hands each request to BuildResponse, which may call BackupDatabases. BackupLoop calls RunBackups
 * every TimeInterval seconds to dump each database and delete expired files. Both paths share the
 * settings fields and the databases list, reach DumpDatabase, and report through WriteLog into a
 * daily file under logs\.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;


namespace MySQLSync_Agent
{
	public partial class MySqlSyncService : ServiceBase
	{
		private System.Net.Sockets.TcpListener listener;
		private Container components = null;
		private Thread listenThread = null;
		private Thread backupThread = null;
		private bool isRunning = false;
		private string lastRequest = "";
		private string portKey = "port";
		private string lineKey = "line";
		private string emptyResponse = "";
		private string endMarker = "ok";
		/// <summary>
		/// Defaults for the credentials; LoadSettings replaces them from the User and Pass keys.
		/// BuildResponse compares request credentials against them, and DumpDatabase places them
		/// into the 7za argument string.
		/// </summary>
		private string userName = "User";
		private string password = "Pass";
		private string dumpPath = "Path";
		private string dumpList = "DumpList";
		private string excludeList = "ExcludeList";
		private string historyList = "HistoryList";
		/// <summary>
		/// Seconds, kept as text. It is both the pause between BackupLoop rounds and the longest
		/// wait for a child process. For example, "3600" gives 3,600,000 ms, so the value times
		/// 1000 must fit in an int.
		/// </summary>
		private string timeInterval = "3600";
		private string expireDays = "7";
		/// <summary>
		/// Used both as the subfolder name under Backup\ and as the first part of every backup file
		/// name.
		/// </summary>
		private string backupPrefix = "Backup";
		private string errorLog = "ErrorLog";
		/// <summary>
		/// Database names from the HistoryList setting; every backup pass walks this list in order.
		/// </summary>
		private System.Collections.ArrayList databases = new System.Collections.ArrayList();

		public MySqlSyncService()
		{
			this.InitializeComponent();
		}

		private static void Main()
		{
			// ServiceBase.Run blocks while the service control manager drives OnStart and OnStop.
			System.ServiceProcess.ServiceBase[] arrService = new System.ServiceProcess.ServiceBase[] {new MySqlSyncService()};
			System.ServiceProcess.ServiceBase.Run(arrService);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			base.ServiceName = "MySQLSync_Agent";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnStart(string[] args)
		{
			try
			{
				this.StartService();
			}
			catch (Exception exception)
			{
				// Any failure in StartService, such as a missing configBackup.ini, is rethrown as
				// a plain Exception that keeps only the message. This makes the service fail to
				// start.
				throw new Exception(exception.Message);
			}
		}

		private void StartService()
		{
			// Settings must be loaded before either thread starts, because both threads read the
			// fields from the first iteration.
			this.LoadSettings();
			this.listenThread = new Thread(new ThreadStart(this.Listen));
			this.listenThread.Start();
			this.backupThread = new Thread(new ThreadStart(this.BackupLoop));
			this.backupThread.Start();
			this.isRunning = true;
		}

		protected override void OnStop()
		{
			this.StopService();
		}

		private void StopService()
		{
			try
			{
				// If Listen has not created the listener yet, listener.Stop throws on null; the
				// empty catch swallows that and any abort error.
				listenThread.Abort();
				backupThread.Abort();
				listener.Stop();
			}
			catch
			{
			}
		}

		private void Listen()
		{
			try
			{
				string portText = "1254";
				int port = System.Convert.ToInt32(portText);
				listener = new System.Net.Sockets.TcpListener(port);
				listener.Start();
				while (true)
				{
					// Connections are served one after another on this thread, so a slow client
					// delays the next accept. The send and receive timeouts of 100000 ms bound
					// each wait.
					System.Net.Sockets.Socket socket = listener.AcceptSocket();
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 100000);
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 100000);

					string requestText = "";
					string responseText = "";
					System.Collections.ArrayList buffers = new System.Collections.ArrayList();
					System.Collections.ArrayList lengths = new System.Collections.ArrayList();
					int received = 1;
					try
					{
						// Reads 1560-byte chunks until the peer closes (Receive returns 0) or the
						// text so far contains the end marker "ok". A timeout throws out to the
						// catch, which logs it and closes the socket.
						while (received >= 1 && requestText.IndexOf(endMarker) <= -1)
						{
							byte[] buffer = new byte[1560];
							received = socket.Receive(buffer, buffer.Length, SocketFlags.None);
							buffers.Add(buffer);
							lengths.Add(received);
							// This running decode is only for spotting the end marker; the request
							// is decoded again from the joined bytes below. That second decode
							// keeps a multi-byte split at a chunk edge from being cut.
							requestText = requestText + System.Text.Encoding.GetEncoding("windows-1254").GetString(buffer, 0, received);
						}
						// Sized for every chunk being full, plus one byte, so the copy loop below
						// can never overrun. Only the first totalLength bytes are decoded.
						byte[] allBytes = new byte[buffers.Count * 1560 + 1];
						int totalLength = 0;
						for (int part = 0; part < buffers.Count; part++)
						{
							byte[] partBytes = (byte[])buffers[part];
							int partLength = (int)lengths[part];
							for (int pos = 0; pos < partLength; pos++)
							{
								allBytes[totalLength + pos] = partBytes[pos];
							}
							totalLength = totalLength + partLength;
						}
						requestText = System.Text.Encoding.GetEncoding("windows-1254").GetString(allBytes, 0, totalLength);
						this.BuildResponse(requestText, out responseText);
						// The reply also ends with "\n" and the end marker, so the client can
						// detect its end the same way the server detects the request's end.
						responseText = responseText + "\n" + this.endMarker;
						byte[] responseBytes = System.Text.Encoding.GetEncoding("windows-1254").GetBytes(responseText);
						socket.Send(responseBytes, responseBytes.Length, SocketFlags.None);
					}
					catch (Exception exception)
					{
						this.WriteLog(exception.Message);
					}
					finally
					{
						socket.Close();
					}

				}

			}
			catch (Exception exception)
			{
				throw new Exception(exception.Message);
			}

		}

		/// <summary>
		/// Parses the request as lines of key=value, with CR removed and both sides trimmed; lines
		/// without '=' are skipped. Later duplicates of a key overwrite earlier ones.
		/// </summary>
		public void BuildResponse(string request, out string response)
		{
			response = "";
			string function = "";
			string requestUser = TextDecoder.DecodeText("", 290512222);
			string requestPassword = TextDecoder.DecodeText("", 1344745904);
			string target = "";
			request = request.Replace("\r", "");
			string[] lines = request.Split('\n');
			for (int index = 0; index < lines.Length; index++)
			{
				if (lines[index].IndexOf("=") < 0)
				{
					continue;
				}
				// Splits at the first '=' only, so a value may itself contain '='. For example,
				// "Pass=a=b" yields key "Pass" and value "a=b".
				string[] pair = lines[index].Split(new char[] { '=' }, 2);
				string key = pair[0].Trim();
				string value = pair[1].Trim();
				if (key == "request")
				{
					function = value;
				}
				else if (key == "User")
				{
					requestUser = value;
				}
				else if (key == "Pass")
				{
					requestPassword = value;
				}
				else if (key == TextDecoder.DecodeText("", 558694837))
				{
					target = value;
				}
			}
			if (function == TextDecoder.DecodeText("", 2138698919))
			{
				string message = "";
				// Both the user name and the password must match the loaded settings exactly; key
				// names and values are compared case-sensitively.
				if (requestUser != this.userName || requestPassword != this.password)
					response = "error: Kullanıcı adı veya şifre hatalı";
				else if (this.BackupDatabases(target, out message))
					response = "Backup Name: ";
				else
					response = "error: " + message;
			}
			else
			{
				// Any other request name is echoed back, wrapped between two decoded texts.
				response = TextDecoder.DecodeText("", 94311226) + function + TextDecoder.DecodeText("", 236501871);
			}

		}

		/// <summary>
		/// Dumps every listed database in turn and stops at the first failure, returning that
		/// database's message. Dumps that finished earlier are kept.
		/// </summary>
		private bool BackupDatabases(string suffix, out string message)
		{
			message = "";
			if (suffix != null)
			{
				// Keeps only word characters and hyphens, so "my db!" becomes "mydb". A null
				// suffix skips this step.
				suffix = Regex.Replace(suffix, @"[^\w\-]", "");
			}
			for (int index = 0; index < this.databases.Count; index++)
			{
				string dbName = this.databases[index].ToString();
				if (!Directory.Exists(System.AppDomain.CurrentDomain.BaseDirectory + @"Backup\" + this.backupPrefix))
				{
					Directory.CreateDirectory(System.AppDomain.CurrentDomain.BaseDirectory + @"Backup\" + this.backupPrefix);
				}
				string fileName;
				// A null suffix also takes this first branch, where string.Concat treats the null
				// part as empty.
				if (suffix != "")
				{
					string[] nameParts = new string[13];
					nameParts[0] = this.backupPrefix;
					nameParts[1] = TextDecoder.DecodeText("", 321449110);
					nameParts[2] = dbName;
					nameParts[3] = TextDecoder.DecodeText("", 1603709807);
					nameParts[4] = suffix;
					nameParts[5] = TextDecoder.DecodeText("", 866149114);
					nameParts[6] = System.DateTime.Now.Year.ToString();
					// Month, day, hour, minute and second are padded to two digits, so a month of
					// 3 becomes "03". This makes names sort in time order.
					nameParts[7] = System.DateTime.Now.Month.ToString().PadLeft(2, '0');
					nameParts[8] = System.DateTime.Now.Day.ToString().PadLeft(2, '0');
					nameParts[9] = System.DateTime.Now.Hour.ToString().PadLeft(2, '0');
					nameParts[10] = System.DateTime.Now.Minute.ToString().PadLeft(2, '0');
					nameParts[11] = System.DateTime.Now.Second.ToString().PadLeft(2, '0');
					nameParts[12] = TextDecoder.DecodeText("", 1640386157);
					fileName = string.Concat(nameParts);
				}
				else
				{
					string[] nameParts = new string[11];
					nameParts[0] = this.backupPrefix;
					nameParts[1] = "_";
					nameParts[2] = dbName;
					nameParts[3] = "_";
					nameParts[4] = System.DateTime.Now.Year.ToString();
					nameParts[5] = System.DateTime.Now.Month.ToString().PadLeft(2, '0');
					nameParts[6] = System.DateTime.Now.Day.ToString().PadLeft(2, '0');
					nameParts[7] = System.DateTime.Now.Hour.ToString().PadLeft(2, '0');
					nameParts[8] = System.DateTime.Now.Minute.ToString().PadLeft(2, '0');
					nameParts[9] = System.DateTime.Now.Second.ToString().PadLeft(2, '0');
					nameParts[10] = TextDecoder.DecodeText("", 1648071121);
					fileName = string.Concat(nameParts);
				}
				if (!this.DumpDatabase(fileName, dbName, out message))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Starts 7za.exe from the 7zip folder under the base directory with arguments built from
		/// the settings, and waits up to TimeInterval seconds. It then judges success by the size
		/// of the resulting file read back from disk.
		/// </summary>
		private bool DumpDatabase(string fileName, string dbName, out string message)
		{
			message = "";
			try
			{
				System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
				string sevenZipPath = AppDomain.CurrentDomain.BaseDirectory + "7zip\\7za.exe";
				string[] commandParts = new string[13];
				commandParts[0] = "a \"";
				commandParts[1] = this.userName;
				commandParts[2] = "\" -u \"";
				commandParts[3] = this.password;
				commandParts[4] = "\" -p\"";
				commandParts[5] = this.dumpPath;
				commandParts[6] = "\" -tTar \"";
				commandParts[7] = this.dumpList;
				commandParts[8] = "\" \"";
				commandParts[9] = dbName;
				// The -xr! switch is followed by the file name and ".*", so the whole switch
				// depends on fileName containing no spaces.
				commandParts[10] = "\" -xr!";
				commandParts[11] = fileName;
				commandParts[12] = ".* -aoa";
				string command = string.Concat(commandParts);

				startInfo.Arguments = command;
				startInfo.FileName = sevenZipPath;
				startInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
				startInfo.UseShellExecute = false;
				startInfo.CreateNoWindow = true;
				startInfo.RedirectStandardError = true;
				Process process = Process.Start(startInfo);
				// Starts asynchronous reading of the redirected error stream so the child cannot
				// stall on a full pipe while this thread waits.
				process.BeginErrorReadLine();
				process.WaitForExit(System.Convert.ToInt32(this.timeInterval) * 1000);
				if (!process.HasExited)
				{
					process.Kill();
					this.WriteLog("Zamanaşımından dolayı sonlandırıldı");
					message = "7za.exe sürecı zamanaşımından dolayı sonlandırıldı";
					return false;
				}
				StreamReader reader = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + TextDecoder.DecodeText("", 877729950) + fileName + TextDecoder.DecodeText("", 1566464831), false);
				string content = reader.ReadToEnd();
				reader.Close();
				// A result of 1024 characters or fewer is treated as a failed backup. The file is
				// read as text, so this counts characters rather than bytes.
				if (content.Length <= 1024)
				{
					message = "Gerekli dosyalar bulunamadı";
					this.WriteLog(message);
					return false;
				}
				this.WriteLog(string.Concat(new object[] { "7za.exe çağrıldı \"", fileName, "\" dosyasının boyutu : ", content.Length, TextDecoder.DecodeText("", 1874418032) }));
				return true;
			}
			catch (Exception exception)
			{
				// Replaces the password in the exception text with asterisks, matching the exact
				// -u "..." form built above, before the message is logged or returned.
				message = "7za.exe çağrılırken sorun var : " + exception.Message.Replace("-u \"" + this.password + "\"", "-u \"****\"");
				this.WriteLog(message);
				return false;
			}

		}

		/// <summary>
		/// Like DumpDatabase, but captures the child's standard output and writes it to fileName, a
		/// path relative to the current directory. Any text on the error stream counts as failure.
		/// </summary>
		private bool ExportDatabase(string fileName, string dbName, out string message)
		{
			message = "";
			try
			{
				ProcessStartInfo ps = new ProcessStartInfo();
				ps.FileName = "7zip\\7za.exe";
				string[] CommandList = new string[13];
				CommandList[0] = "a ";
				CommandList[1] = this.userName;
				CommandList[2] = TextDecoder.DecodeText("", 1630186078);
				CommandList[3] = this.password;
				CommandList[4] = TextDecoder.DecodeText("", 304490449);
				CommandList[5] = this.dumpPath;
				CommandList[6] = TextDecoder.DecodeText("", 2095334473);
				CommandList[7] = this.dumpList;
				CommandList[8] = TextDecoder.DecodeText("", 240553280);
				CommandList[9] = dbName;
				CommandList[10] = TextDecoder.DecodeText("", 824615646);
				CommandList[11] = fileName;
				CommandList[12] = TextDecoder.DecodeText("", 645770093);

				string Command = String.Concat(CommandList);
				// The logged copy has its fourth part, the password, replaced with asterisks; the
				// real command is built from the unmasked array.
				string[] ShownList = (string[])CommandList.Clone();
				ShownList[3] = "****";
				string[] LogList = new string[5];
				LogList[0] = TextDecoder.DecodeText("", 1908325177);
				LogList[1] = ps.FileName;
				LogList[2] = TextDecoder.DecodeText("", 1319864534);
				LogList[3] = String.Concat(ShownList);
				LogList[4] = TextDecoder.DecodeText("", 1139713653);
				this.WriteLog(String.Concat(LogList));
				ps.Arguments = Command;

				ps.UseShellExecute = false;
				ps.CreateNoWindow = true;
				ps.RedirectStandardError = true;
				ps.RedirectStandardOutput = true;
				Process p = Process.Start(ps);
				// Both pipes are drained at the same time by these tasks, so neither can fill up
				// and block the child before WaitForExit returns.
				System.Threading.Tasks.Task<string> errorTask = p.StandardError.ReadToEndAsync();
				System.Threading.Tasks.Task<string> outputTask = p.StandardOutput.ReadToEndAsync();
				p.WaitForExit(System.Convert.ToInt32(this.timeInterval) * 1000);
				if (!(p.HasExited))
				{
					p.Kill();
					this.WriteLog("Zamanaşımından dolayı sonlandırıldı");
					message = "mysqldump.exe süreci zamanaşımından dolayı sonlandırıldı";
					return false;
				}
				string strStdError = errorTask.Result;

				if (strStdError != "")
				{
					this.WriteLog(TextDecoder.DecodeText("", 1973744210) + strStdError);
					message = TextDecoder.DecodeText("", 2076302548) + strStdError;
					return false;
				}

				// The file is written only when the error stream was empty, then read back to
				// apply the same 1024-character threshold as DumpDatabase.
				StreamWriter output = new StreamWriter(fileName, false);
				output.Write(outputTask.Result);
				output.Flush();
				output.Close();

				StreamReader sr = new StreamReader(fileName, false);
				string content = sr.ReadToEnd();
				sr.Close();

				if (content.Length > 1024)
				{
					return true;
				}
				message = "XXX dosyasından ZIP yapılırken gerekli dosyalar bulunamadınız";
				this.WriteLog(message);
				return false;
			}
			catch (Exception Ex)
			{
				message = "7za.exe çağrılırken sorun var : " + Ex.Message;
				this.WriteLog(message);
				return false;
			}
		}

		/// <summary>
		/// Runs one scheduled pass. It dumps every listed database under a name with a timestamp
		/// but no suffix, logging each outcome without stopping on failure. It then deletes expired
		/// files from the backup folder.
		/// </summary>
		private void RunBackups()
		{
			if (!Directory.Exists(System.AppDomain.CurrentDomain.BaseDirectory + @"Backup\" + this.backupPrefix))
			{
				Directory.CreateDirectory(System.AppDomain.CurrentDomain.BaseDirectory + @"Backup\" + this.backupPrefix);
			}
			for (int index = 0; index < this.databases.Count; index++)
			{
				string dbName = this.databases[index].ToString();
				this.WriteLog("\nGeçmiş yedekler siliniyor >> Veri Tabanı : " + dbName + "");

				string[] nameParts = new string[10];
				nameParts[0] = this.backupPrefix;
				nameParts[1] = "_";
				nameParts[2] = dbName;//database name
				nameParts[3] = "_";
				nameParts[4] = "" + System.DateTime.Now.Year;
				nameParts[5] = System.DateTime.Now.Month.ToString().PadLeft(2, '0');
				nameParts[6] = System.DateTime.Now.Day.ToString().PadLeft(2, '0');
				nameParts[7] = System.DateTime.Now.Hour.ToString().PadLeft(2, '0');
				nameParts[8] = System.DateTime.Now.Minute.ToString().PadLeft(2, '0');
				nameParts[9] = System.DateTime.Now.Second.ToString().PadLeft(2, '0');

				string message = "";
				// The boolean result is ignored; only the message is logged, and it is empty when
				// the dump succeeded.
				this.DumpDatabase(string.Concat(nameParts), dbName, out message);
				this.WriteLog(TextDecoder.DecodeText("", 919153110) + dbName + "  ----> " + message);
			}

			string[] files = System.IO.Directory.GetFiles(System.AppDomain.CurrentDomain.BaseDirectory + @"Backup\" + this.backupPrefix);
			for (int fileIndex = 0; fileIndex < files.Length; fileIndex++)
			{
				string file = files[fileIndex];
				DateTime created = File.GetCreationTime(file);
				double days = System.Convert.ToInt32(this.expireDays);
				// A file is deleted once its creation time plus ExpireDays is in the past. With
				// "7", a file created eight days ago is removed. Every file in the folder is
				// checked, not only this pass's output.
				if (created.AddDays(days) < System.DateTime.Now)
				{
					System.IO.File.Delete(file);
				}
			}
		}

		private void BackupLoop()
		{
			while (true)
			{
				this.WriteLog(">>>>> DB Backup Start : " + System.DateTime.Now + TextDecoder.DecodeText("", 1900461147));
				this.RunBackups();

				// The first pass runs at once when the thread starts, and later passes run
				// TimeInterval seconds after the previous pass ends.
				Thread.Sleep(Convert.ToInt32(this.timeInterval)*1000);
			}
		}

		/// <summary>
		/// Reads the ini line by line. Blank lines, lines starting with '#' or ';', and lines
		/// without '=' are skipped; keys are matched case-sensitively. Unknown keys are logged and
		/// ignored, and a repeated key overwrites the earlier one.
		/// </summary>
		private void LoadSettings()
		{
			string path = AppDomain.CurrentDomain.BaseDirectory + @"APP_DATA\configBackup.ini";
			StreamReader reader = new StreamReader(path);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line.Length == 0 || line[0] == '#' || line[0] == ';')
				{
					continue;
				}
				if (line.IndexOf("=") < 0)
				{
					continue;
				}
				string[] pair = line.Split(new char[] { '=' }, 2);
				string key = pair[0].Trim();
				string value = pair[1].Trim();
				// Only the Pass value is masked before logging; every other setting is written to
				// the log as read.
				string shownValue = key == "Pass" ? "****" : value;
				this.WriteLog(string.Concat(new string[] { "Setting via configBackup.ini> ", key, " : ", shownValue, TextDecoder.DecodeText("", 1637645930) }));

				if (key == "User")
				{
					this.userName = value;
					continue;
				}

				if (key == "Pass")
				{
					this.password = value;
					continue;
				}

				if (key == "Path")
				{
					this.dumpPath = value;
					continue;
				}

				if (key == "DumpList")
				{
					this.dumpList = value;
					continue;
				}

				if (key == "ExcludeList")
				{
					this.excludeList = value;
					continue;
				}

				if (key == "HistoryList")
				{
					this.historyList = value;
					// The list is rebuilt on every HistoryList line, so the last one wins. Blank
					// entries are dropped: "db1, ,db2" yields db1 and db2.
					this.databases.Clear();
					string[] names = this.historyList.Split(',');
					for (int index = 0; index < names.Length; index++)
					{
						if (names[index].Trim() != "")
						{
							this.databases.Add(names[index].Trim());
						}
					}
					continue;
				}

				if (key == "TimeInterval")
				{
					this.timeInterval = value;
					continue;
				}

				if (key == "ExpireDays")
				{
					this.expireDays = value;
					continue;
				}

				if (key == "Backup")
				{
					this.backupPrefix = value;
					continue;
				}

				if (key == "ErrorLog")
				{
					this.errorLog = value;
					continue;
				}
			}

			reader.Close();
		}

		/// <summary>
		/// Appends the message to a file named by today's date, with month and day not padded, such
		/// as log_error_2025_3_7.txt. Any I/O error is swallowed, so logging never throws into its
		/// callers.
		/// </summary>
		private void WriteLog(string message)
		{
			try
			{
				if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + @"logs\"))
				{
					Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + @"logs\");
				}
				object[] arrObject = new object[8];
				arrObject[0] = AppDomain.CurrentDomain.BaseDirectory;
				arrObject[1] = @"logs\log_error_";
				DateTime today = DateTime.Today;
				arrObject[2] = today.Year;
				arrObject[3] = @"_";
				arrObject[4] = today.Month;
				arrObject[5] = @"_";
				arrObject[6] = today.Day;
				arrObject[7] = ".txt";
				string logPath = string.Concat(arrObject);
				StreamWriter writer = new StreamWriter(logPath, true);
				arrObject = new object[5];
				arrObject[0] = "Hata OluÅŸtu (";
				arrObject[1] = DateTime.Now;
				arrObject[2] = ") --> ";
				arrObject[3] = message;
				arrObject[4] = "\n\n\n";
				string entry = string.Concat(arrObject);
				writer.Write(entry);
				writer.Flush();
				writer.Close();
			} catch{}
		}
	}
}
