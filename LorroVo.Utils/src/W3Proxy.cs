/*
 * Finds installed product versions in the local machine registry and starts them as processes. The
 * W3Proxy constructor walks company, product and version subkeys. It keeps a version only when its
 * product has a mapped letter, its Binaries directory exists and its SystemStartUp Main command
 * names an existing file. Each version it keeps becomes a W3Version stored under a key built from
 * the dotless version plus that letter. getVersion looks a version up by key, or picks the highest
 * one for "auto". call starts the chosen executable and logs through the ErroMan given to the
 * constructor.
 */
using Quadato.SOA.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace LorroVo.Utils
{
	public class W3Version
	{
		private string mKey;
		private string mFilepath;
		private string mBasepath;
		private string mRegVersion;
		private string mDescription;
		private string mBinPath;
		private string mVariant;
		private string mVersionString;

		public string Key { get { return mKey; } }
		public string Filepath { get { return mFilepath; } }
		public string Basepath { get { return mBasepath; } }
		public string Description { get { return mDescription; } }
		public string BinPath { get { return mBinPath; } }
		public string Variant { get { return mVariant; } }
		public string VersionString { get { return mVersionString; } }

		/// <summary>
		/// Key receives the built dictionary key, while regVersion and versionString both receive
		/// the raw registry version name; regVersion is used only by the comparison operators.
		/// </summary>
		public W3Version(string key, string regVersion, string filePath, string basePath, string description, string binPath, string variant, string versionString)
		{
			mKey = key;
			mRegVersion = regVersion;
			mFilepath = filePath;
			mBasepath = basePath;
			mDescription = description;
			mBinPath = binPath;
			mVariant = variant;
			mVersionString = versionString;
		}

		/// <summary>
		/// Compares the raw version names ordinally, one character at a time, so "10.0" ranks below
		/// "9.0" because '1' sorts before '9'.
		/// </summary>
		public static bool operator <(W3Version first, W3Version second)
		{
			// ordinal
			return (StringComparer.Ordinal.Compare(first.mRegVersion, second.mRegVersion) < 0);
		}

		public static bool operator >(W3Version first, W3Version second)
		{
			// ordinal
			return (StringComparer.Ordinal.Compare(first.mRegVersion, second.mRegVersion) > 0);
		}
	}

	internal static class ProductCharMapper
	{
		private static Dictionary<string, string> productChars;

		static ProductCharMapper()
		{
			// helping map for keynames
			productChars = new Dictionary<string, string>();
			productChars.Add("CPM", "c");
			productChars.Add("View", "v");
			productChars.Add("Electric P8", "p");
			productChars.Add("Fluid", "f");
		}

		/// <summary>
		/// TryGetValue leaves the result null for a name that is not mapped, and the constructor
		/// skips such products.
		/// </summary>
		public static string ProductChar(string registryKeyName)
		{
			// null for a product without a mapped char
			string productChar;
			productChars.TryGetValue(registryKeyName, out productChar);
			return productChar;
		}
	}

	public class W3Proxy
	{
		private ErroMan mErroMan;

		public W3Proxy(ErroMan erroMan)
		{
			mErroMan = erroMan;

			// build dictionary
			foreach (string company in new string[] { "LORROVO", "EPLAN" })
			{
				// OpenSubKey returns null when the company key is absent, so that company is
				// skipped.
				RegistryKey companyKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\" + company);

				if (companyKey != null)
				{
					// product keys
					foreach (string productName in companyKey.GetSubKeyNames())
					{
						// a product without a mapped char has no key name
						if (ProductCharMapper.ProductChar(productName) == null)
							continue;

						RegistryKey productsKey = companyKey.OpenSubKey(productName);

						// version keys
						foreach (string version in productsKey.GetSubKeyNames())
						{
							RegistryKey versionKey = productsKey.OpenSubKey(version);

							RegistryKey directoriesKey = versionKey.OpenSubKey(@"InstallInfo\Directories");

							if (directoriesKey != null)
							{
								object binariesValue = directoriesKey.GetValue("Binaries");

								if (binariesValue != null && binariesValue.ToString() != string.Empty)
								{
									// create new dict name
									string versionString = version.Replace(".", string.Empty) + ProductCharMapper.ProductChar(productName);
									string directory = binariesValue.ToString();
									// Keeps the text between the first and second = and removes
									// every ?-r marker, e.g. "X=C:\App\Bin?-r" gives C:\App\Bin; a
									// value with no = makes the index access throw.
									directory = directory.Split("=".ToCharArray())[1];
									directory = directory.Replace(@"?-r", string.Empty);

									// A version whose directory does not exist is dropped without
									// a debug message, unlike the other rejected cases.
									if (Directory.Exists(directory))
									{
										// fetch the executable path to start
										RegistryKey startupKey = versionKey.OpenSubKey("SystemStartUp");

										if (startupKey != null)
										{
											object value = startupKey.GetValue("Main");

											if (value != null)
											{
												string filepath = value.ToString();

												// splitCommand strips the quotes, so a quoted path
												// followed by arguments is checked by its path
												// alone.
												if (File.Exists(splitCommand(filepath)[0]))
												{
													erroMan.setDebug(3, "Got valid version \"" + versionString + "\" with startup command \"" + filepath + "\".");
													// Stores the full command as Filepath and the
													// executable alone as BinPath; Add throws if two
													// versions produce the same key, e.g. 2.1 and 21 of
													// one product both give 21 plus its letter.
													mW3VersionsDictionary.Add(versionString, new W3Version(versionString, version, filepath, directory, productName + " " + version, splitCommand(filepath)[0], productName, version));
												}
												else
												{
													erroMan.setDebug(1, "Got invalid version \"" + versionString + "\" with missing startup application \"" + filepath + "\".");
												}
											}
											else
											{
												erroMan.setDebug(1, "Got invalid version \"" + versionString + "\" with missing startup command value.");
											}
										}
										else
										{
											erroMan.setDebug(1, "Got invalid version \"" + versionString + "\" with missing startup command key.");
										}
									}
								}
								else
								{
									erroMan.setDebug(1, "Got invalid version with missing key \"" + directoriesKey.Name + "\\Binaries\".");
								}
							}
							else
							{
								erroMan.setDebug(1, "Got invalid version with missing key \"" + versionKey.Name + "\\InstallInfo\\Directories\".");
							}
						}
					}
				}
			}
		}

		private Dictionary<string, W3Version> mW3VersionsDictionary = new Dictionary<string, W3Version>();

		/// <summary>
		/// Builds a new array on each read, in the dictionary's enumeration order.
		/// </summary>
		public W3Version[] Versions
		{
			get
			{
				List<W3Version> tmp = new List<W3Version>();

				foreach (W3Version w3Version in mW3VersionsDictionary.Values)
				{
					tmp.Add(w3Version);
				}

				return tmp.ToArray();
			}
		}

		public W3Version getVersion(string key)
		{
			W3Version version = null;

			// Keeps the greatest version by the ordinal > operator; with no versions found, "auto"
			// returns null.
			if (key == "auto")
			{
				// determine highest "auto" version
				foreach (W3Version w3Version in mW3VersionsDictionary.Values)
				{
					if ((version == null) || (w3Version > version))
					{
						version = w3Version;
					}
				}

				return version;
			}
			else if (mW3VersionsDictionary.TryGetValue(key, out version))
			{
				return version;
			}

			return null;
		}

		// returns unix error code
		public long call(string key, string arguments)
		{
			W3Version version = getVersion(key);

			if (version == null)
			{
				mErroMan.setDebug(1, "A version \"" + key + "\" is not avaialable.");
				// Returns 23 when no version matches the key; 0 is returned once the process has
				// started, without waiting for it to exit.
				return 23;
			}

			// Only the executable from the stored command is started; any arguments in that
			// command are dropped in favour of the caller's.
			string[] args = splitCommand(version.Filepath);
			string filename = args[0];

			// The process runs in the version's Binaries directory.
			var process = Process.Start(new ProcessStartInfo(filename, arguments) { WorkingDirectory = version.Basepath });

			mErroMan.setDebug(3, "Version \"" + key + "\" with pid " + process.Id.ToString() + " started.");
			mErroMan.setContinuation(3, "Filename is \"" + filename + "\".");

			if (arguments != string.Empty)
			{
				mErroMan.setContinuation(3, "Arguments are \"" + arguments + "\".");
			}
			else
			{
				mErroMan.setContinuation(3, "No arguments.");
			}

			return 0;
		}

		/// <summary>
		/// Splits on double quotes: a single quoted part yields three pieces, giving the path and
		/// the trimmed rest, e.g. "\"C:\a b\x.exe\" /v" gives C:\a b\x.exe and /v. Any other count,
		/// such as an unquoted command, returns the whole command and empty arguments.
		/// </summary>
		private static string[] splitCommand(string command)
		{
			var retVal = new string[2];
			string[] split = command.Split(@"""".ToCharArray());

			if (split.Length == 3)
			{
				retVal[0] = split[1];
				retVal[1] = split[2].Trim();
			}
			else
			{
				retVal[0] = command;
				retVal[1] = string.Empty;
			}

			return retVal;
		}
	}
}
