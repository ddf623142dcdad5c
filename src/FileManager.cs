/*
 * Collects static helpers used across the program: file deletion and numbered-file lookup,
 * INI-style key/value reading and rewriting, registry access, array and number utilities, reversal
 * of right-to-left text, and calls into the Windows Internet security manager COM object. The INI
 * helpers share one path: ReadIniFile yields the trimmed lines that are not blank or ';' comments,
 * ReadValueByKey finds a section and key in that list, and WriteKeyValuePair and DeleteKey rewrite
 * the whole file from it, so blank and comment lines do not survive a write.
 * RenderUnicodeControlCharacters cuts its input into ranges and feeds each through Reverse. Many
 * methods report outcomes through ReturnCode values or ref message strings instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
	
namespace DorraLix
{
	public static class FileManager
	{

		/// <summary>
		/// Class identifier that CreateInternetSecurityManager resolves through the registry to
		/// obtain the COM type.
		/// </summary>
		private const string CLSID_InternetSecurityManager = "7b8a2d94-0ac9-11d1-896c-00c04fb6bfc4";
		private const int E_FAIL = -2147467259;
		private const int ERROR_FILE_EXISTS = -2147024816;
		private const uint SZM_CREATE = 0;
		private const uint SZM_DELETE = 1;

		/// <summary>
		/// Because of the existence check, a missing or null path ends in Success without a delete;
		/// exceptions from File.Delete itself, such as a locked file, still reach the caller.
		/// </summary>
		public static ReturnCode Delete(String fileName)
		{
			if (File.Exists(fileName))
			{
				File.Delete(fileName);
			}
			return ReturnCode.Success;
		}

		/// <summary>
		/// A path-qualified base name is split so the pattern applies only to the file name; an
		/// unqualified one is searched in the current directory. For base "logs\temp-" and wildcard
		/// "*.txt" every logs\temp-*.txt file is deleted. Errors from Directory.GetFiles, such as a
		/// missing directory, propagate.
		/// </summary>
		public static ReturnCode DeleteMultiple(string baseFileName, string wildCard)
		{
			string strDirectoryName = Path.GetDirectoryName(baseFileName);
			if (strDirectoryName == "")
			{
                strDirectoryName = Directory.GetCurrentDirectory();
			}
			else
			{
				baseFileName = Path.GetFileName(baseFileName);
			}
			string[] filesMultiple = Directory.GetFiles(strDirectoryName, baseFileName + wildCard);
			foreach (string strMultiple in filesMultiple)
			{
				FileManager.Delete(strMultiple);
			}
			return ReturnCode.Success;
		}

		/// <summary>
		/// Returns the largest number found between the base name and the last '.' of the matching
		/// files, or -1 when nothing matches. int.TryParse leaves 0 on failure, so a match such as
		/// temp-ab.txt counts as 0.
		/// </summary>
		public static int GetMaxFileNumeratorOfMultipleFiles(string baseFileName, string wildCard)
		{
			int maxFileNumerator = -1;
            string strDirectoryName = Path.GetDirectoryName(baseFileName);
			if (strDirectoryName == "")
			{
                strDirectoryName = Directory.GetCurrentDirectory();
			}
			else
			{
				baseFileName = Path.GetFileName(baseFileName);
			}
			string[] filesMultiple = Directory.GetFiles(strDirectoryName, baseFileName + wildCard);
			foreach (string strMultiple in filesMultiple)
			{
				// The digits start right after the base name at the start of the file name; the
				// directory part is skipped, since it may contain the base name too.
				int iFileNameNumber = strMultiple.IndexOf(baseFileName, strMultiple.Length - Path.GetFileName(strMultiple).Length) + baseFileName.Length;
				// For C:\d\temp-03.txt with base "temp-", the number starts after "temp-" and runs
				// up to the dot, giving "03" and numerator 3.
				int iFileNameLength = strMultiple.LastIndexOf('.') - iFileNameNumber;
				int iFileNumerator = -1;
				int.TryParse(strMultiple.Substring(iFileNameNumber, iFileNameLength), out iFileNumerator);
				if (iFileNumerator > maxFileNumerator)
				{
					maxFileNumerator = iFileNumerator;
				}
			}
			return maxFileNumerator;
		}


		/// <summary>
		/// Any read failure, a missing file included, yields Failure and leaves dataArray as it
		/// was. On success dataArray is replaced by the kept lines in file order. The index
		/// arithmetic in ReadValueByKey and WriteKeyValuePair counts positions in this filtered
		/// list, not in the raw file.
		/// </summary>
		public static ReturnCode ReadIniFile(String fileName, ref System.Collections.ArrayList dataArray)
		{
			String[] sLines = null;

			try
			{
				sLines = File.ReadAllLines(fileName);
			}
			catch (Exception)
			{
				return ReturnCode.Failure;
			}
			dataArray = new System.Collections.ArrayList(sLines.Length) ;  

			foreach (String line in sLines)
			{
				if (!String.IsNullOrEmpty(line.Trim()))
				{
					if (!line.Trim().StartsWith(";"))
					{
						dataArray.Add(line.Trim());
					}
				}
			}
			return ReturnCode.Success;
		}

		/// <summary>
		/// Exceptions from File.ReadAllText are rethrown unchanged, so a missing or locked file
		/// surfaces to the caller.
		/// </summary>
		public static string Read(String fileName)
		{
			try
			{
				return File.ReadAllText(fileName);
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Flags are tested in a fixed order: Append wins over Replace, and All wins over Line.
		/// With neither Append nor Replace, the one-argument StreamWriter overwrites the file. With
		/// neither All nor Line, the file is still created or truncated but nothing is written.
		/// Exceptions become Failure, and finally closes the writer on every path.
		/// </summary>
		public static ReturnCode Write(String fileName, ReadWriteMode mode, String contents)
		{
			StreamWriter sw = null;
			try
			{
				if ((mode & ReadWriteMode.Append) == ReadWriteMode.Append)
				{
					sw = new StreamWriter(fileName, true);
				}
				else if ((mode & ReadWriteMode.Replace) == ReadWriteMode.Replace)
				{
					sw = new StreamWriter(fileName, false);
				}
				else
				{
					sw = new StreamWriter(fileName);
				}
				if ((mode & ReadWriteMode.All) == ReadWriteMode.All)
				{
					sw.Write(contents);
				}
				else if ((mode & ReadWriteMode.Line) == ReadWriteMode.Line)
				{
					sw.WriteLine(contents);
				}
			}
			catch (Exception)
			{
				return ReturnCode.Failure;
			}
			finally
			{
				if (sw != null)
				{
					sw.Close();
				}
			}
			return ReturnCode.Success;
		}

		/// <summary>
		/// Keeps only the value and the return code, discarding the section and line indexes that
		/// ReadValueByKey reports.
		/// </summary>
		public static ReturnCode GetValueByKey(String fileName, String section, String key, out String value)
		{
			Int32 sectionIndex;
			Int32 lineIndex;
			return ReadValueByKey(fileName,section,key,out value,out sectionIndex, out lineIndex);
		}

		/// <summary>
		/// Every out value is set first, so each early return leaves value as "" and both indexes
		/// at -1. Any read failure, not only a missing file, is reported as FileNotFound.
		/// </summary>
		private static ReturnCode ReadValueByKey(String fileName, String section, String key, out String value, out Int32 sectionIndex, out Int32 lineIndex)
		{
			System.Collections.ArrayList arrINI = null;
			value = "";
			sectionIndex = -1;
			lineIndex = -1;

			if (ReadIniFile(fileName, ref arrINI)  != ReturnCode.Success) 
			{ 
				return ReturnCode.FileNotFound;
			} 

            // The section runs from its header to the line before the next line starting with "[",
            // or to the last line. The header must equal the whole trimmed line, so section
            // "[Main]" matches the line "[Main]" but "Main" does not.
            int iStartSectionLine = -1;
            int iEndSectionLine = arrINI.Count -1;
            for (int i = 0; i < arrINI.Count; i++) 
            {
				string line = arrINI[i].ToString();
                if (iStartSectionLine == -1) 
                {
                    if (line == section) 
                    {
                        iStartSectionLine = i;
                    }
                }
                else 
                {
                    if ((i > iStartSectionLine) && (line.StartsWith("[")))  //End of next section reached
                    { 
                        iEndSectionLine = i - 1;
                        break;
                    }
                }
            }

            
            if (iStartSectionLine == -1) 
			{ 
				return ReturnCode.SectionNotFound;
			}

			sectionIndex = iStartSectionLine;  //Return index of section

			System.Collections.ArrayList arrSection = arrINI.GetRange(iStartSectionLine, iEndSectionLine - iStartSectionLine + 1);
			for (int i = 0; i < arrSection.Count; i++ ) 
			{
					string line = arrSection[i].ToString();
					bool matches = (line.Length >= key.Length);
					if (matches) 
					{
						matches = (line.Substring(0, key.Length) == key);
						if (matches) 
						{
					
							// A key matches only when the text before the first '=' equals it
							// exactly: with key "Port", "Port=80" yields "80", while "Port =80"
							// and "PortNo=80" fail.
							int iEqui = (line.IndexOf('=') + 1);
							if (iEqui !=0)
							{
							
								matches = (line.Substring(0, (iEqui - 1)) == key);
								if (matches)
								{
									value = line.Substring(iEqui).Trim();
									// This is one past the key line's index in the filtered list:
									// a key at arrSection index 1 of a section starting at 2 gives
									// 4, while the line sits at 3.
									lineIndex = i + iStartSectionLine +1; //Return index of key line
									return ReturnCode.Success;
								}
							}
						}
					}
			}
			// This is the section's last line, so an insert at lineIndex + 1 lands directly after
			// the section.
			lineIndex = iEndSectionLine; //Return index where key should be if ever added
			return ReturnCode.KeyNotFound;
		}

		/// <summary>
		/// Looks the key up, re-reads the filtered lines, builds a new line array for the lookup
		/// result, and then rewrites the whole file. arrKeyValue holds the header line and the
		/// "key=value" line that the insert cases copy from.
		/// </summary>
		public static ReturnCode WriteKeyValuePair(String fileName, String section, String key, String value)
		{
			String strValue;
			Int32 sectionIndex;
			Int32 lineIndex;
            string[] strNewArray = new string[0];
			string[] arrKeyValue = new string[2];
			arrKeyValue[0] = section;
			arrKeyValue[1] = key + "=" + value;
			ReturnCode rlt = ReadValueByKey(fileName, section, key, out strValue, out sectionIndex, out lineIndex);

			System.Collections.ArrayList dataArray = null;
			System.Array newArray = null;
            switch (rlt)
            {
				case ReturnCode.Success:
					rlt = ReadIniFile(fileName, ref dataArray);
					if (rlt != ReturnCode.Success) { return rlt; }
					// ReadValueByKey reports one past the key's index, so after the decrement the
					// existing key line is overwritten in place.
					lineIndex--; //Don't ask me why the index is 1 too high
					newArray = dataArray.ToArray();
					newArray.SetValue(arrKeyValue[1], lineIndex);
					break;

				case ReturnCode.KeyNotFound:
					rlt = ReadIniFile(fileName, ref dataArray);
					if (rlt != ReturnCode.Success) { return rlt; }
					try
					{
						// Example: for lines "[A]", "x=1", "[B]" and missing key y, lineIndex is
						// 1. The first two lines are copied, "[B]" moves to index 3, and "y=v"
						// fills index 2.
						newArray = Array.CreateInstance(typeof(String), dataArray.Count + 1);
						Array.Copy(dataArray.ToArray(), 0, newArray, 0, lineIndex + 1);
						if ((lineIndex + 1) < dataArray.Count)
						{
							Array.Copy(dataArray.ToArray(), lineIndex + 1, newArray, lineIndex + 2, dataArray.Count - (lineIndex + 1));
						}
						Array.Copy(arrKeyValue, 1, newArray, lineIndex + 1, 1);
					}
					catch (Exception e)
					{
						MessageBox.Show(e.Message);
						return ReturnCode.Failure;
					}
					break;

				case ReturnCode.SectionNotFound:
					rlt = ReadIniFile(fileName, ref dataArray);
					if (rlt != ReturnCode.Success) { return rlt; }
					try
					{
						// A missing section is appended at the end as its header followed by the
						// key line.
						newArray = Array.CreateInstance(typeof(String), dataArray.Count + 2);
						Array.Copy(dataArray.ToArray(), 0, newArray, 0, dataArray.Count);
						Array.Copy(arrKeyValue, 0, newArray, dataArray.Count, 2);
					}
					catch (Exception e)
					{
						MessageBox.Show(e.Message);
						return ReturnCode.Failure;
					}
					break;

				case ReturnCode.FileNotFound:
					// Also reached when the file exists but cannot be read; the new content is
					// then only the header and the key line.
					try
					{
						newArray = Array.CreateInstance(typeof(String), 2);
						Array.Copy(arrKeyValue, newArray, arrKeyValue.Length);
					}
					catch (Exception e)
					{
						MessageBox.Show(e.Message);
						return ReturnCode.Failure;
					}
					break;
			
				default :
					return rlt;
	            }

				// ArrayList.ToArray gives object[], while Array.CreateInstance with typeof(String)
				// gives string[]. File.WriteAllLines needs string[], so the Success branch's
				// object[] is copied element by element.
				switch (newArray.GetType().Name)
				{
					case "String[]":
						strNewArray = (String[])newArray;
						break;
					case "Object[]":
					default:
			                strNewArray = new string[newArray.Length];
							int count = 0;
			                foreach (String line in newArray)
			                {
			                    strNewArray[count] = line;
			                    count++;
			                }
						break;
				}
                
				// Write exceptions are not caught here and reach the caller.
				File.WriteAllLines(fileName, strNewArray);
				
				return ReturnCode.Success;
			}

		/// <summary>
		/// A key matches the first line in the section that starts with it, without checking '=',
		/// so key "Port" also removes "PortNo=1". A failed write is rethrown wrapped with the
		/// section, key and file name.
		/// </summary>
		public static ReturnCode DeleteKey(String fileName, String section, String key)
		{
			System.Collections.ArrayList arrINI = null;

			if (ReadIniFile(fileName, ref arrINI) != ReturnCode.Success)
			{
				return ReturnCode.FileNotFound;
			}

			// copyList copies every filtered line while the section is located, which is why the
			// scan records the end with a flag instead of breaking early.
			List<String> copyList = new List<String>(arrINI.Count);
            int iStartSectionLine = -1;
            int iEndSectionLine = arrINI.Count - 1;
            bool iEndOfSectionFound = false;
            for (int i = 0; i < arrINI.Count; i++)
            {
				string line = arrINI[i].ToString();
				copyList.Add(line);

                if (iStartSectionLine == -1)
                {
                    if (line == section)
                    {
                        iStartSectionLine = i;
                    }
                }
                else
                {
                    if (i > iStartSectionLine && !iEndOfSectionFound && line.StartsWith("["))  //End of next section reached
                    {
						iEndSectionLine = i - 1;
						iEndOfSectionFound = true;
                    }
                }
            }


			if (iStartSectionLine == -1)
			{
				return ReturnCode.SectionNotFound;
			}

			System.Collections.ArrayList arrSection = arrINI.GetRange(iStartSectionLine, iEndSectionLine - iStartSectionLine + 1);
			bool isFound = false;

			for (int i = 0; i < arrSection.Count; i++)
			{
				string line = arrSection[i].ToString();

				if (line.Length >= key.Length
					&& line.Substring(0, key.Length) == key)
				{
					isFound = true;
					// copyList mirrors arrINI index for index, so the section offset plus i
					// addresses the same line.
					copyList.RemoveAt(iStartSectionLine + i);
					break;
				}
			}

			if (!isFound)
			{
				return ReturnCode.KeyNotFound;
			}

			try
			{
				File.WriteAllLines(fileName, copyList.ToArray());
			}
			catch (Exception e)
			{
				throw new Exception("Could not delete " + section + key + " from " + fileName + ". " , e);
			}
			return ReturnCode.Success;
		}

		/// <summary>
		/// Opens the subkey read-only and looks the value name up in upper case. A missing subkey
		/// or value returns null without touching ErrorMessage; an exception returns null with
		/// ErrorMessage naming the key path.
		/// </summary>
		public static String RegistryRead(RegistryKey pBaseKey, String SubKey, String KeyName, ref String ErrorMessage)
		{
			RegistryKey rkRead = pBaseKey.OpenSubKey(SubKey, RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues);
			if (rkRead == null) { return null; }
			
			try
			{
				object oValue = rkRead.GetValue(KeyName.ToUpper(), null);
				if (oValue == null) { return null; }
				return oValue.ToString();
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message + " (Reading registry " + KeyName.ToUpper() + " at " + pBaseKey.ToString() + "\\" + SubKey + ")";
				return null;
			}


		}

		/// <summary>
		/// Passing Unknown makes the other overload let SetValue infer the registry type from the
		/// value's runtime type.
		/// </summary>
		public static Boolean RegistryWrite(RegistryKey pBaseKey, String pSubKey, String pKeyName, Object pValue, ref String ErrorMessage)
		{
			return RegistryWrite(pBaseKey, pSubKey, pKeyName, pValue, ref ErrorMessage, RegistryValueKind.Unknown);
		}
		public static Boolean RegistryWrite(RegistryKey pBaseKey, String pSubKey, String pKeyName, Object pValue, ref String ErrorMessage, RegistryValueKind pValueKind)
		{

			try
			{
                // CreateSubKey opens the subkey for writing, creating it first if absent.
                RegistryKey rkWrite = pBaseKey.CreateSubKey(pSubKey);
				switch (pValueKind)
				{
						case RegistryValueKind.Unknown:
							rkWrite.SetValue(pKeyName, pValue);
							break;
						default:
							rkWrite.SetValue(pKeyName, pValue, pValueKind);
							break;
				}
			}
			catch (Exception e)
			{
				ErrorMessage = (e.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// DeleteValue throws ArgumentException when the value does not exist. That case still
		/// returns true with the message recorded, so an absent value counts as deleted. The subkey
		/// is created if missing.
		/// </summary>
		public static Boolean RegistryDeleteValue(RegistryKey pBaseKey, String pSubKey, String pKeyName, ref String ErrorMessage)
		{
			try
			{
				using (RegistryKey rkKey = pBaseKey.CreateSubKey(pSubKey))
				{
					rkKey.DeleteValue(pKeyName);
				}
			}
			catch (ArgumentException e)
			{
				ErrorMessage = e.Message;
				return true;
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
				return false;
			}
			return true;
		}

        /// <summary>
        /// Replaces pArr with a shorter copy that omits pLength elements starting at pSourceIndex.
        /// Example: 5 elements, index 1 and length 2 give a 3-element array of old elements 0, 3
        /// and 4. Copy failures are appended to pErrorMsg, and pArr is replaced even then.
        /// </summary>
        public static void RemoveArrayMembers(ref String[] pArr, int pSourceIndex, int pLength, ref String pErrorMsg)
        {
            String[] arrClone = new String[0];
			Array.Resize(ref arrClone, (pArr.Length - pLength));

            //NB! When using Copy source array-element indexes are 0-based, but the copy length is 1-BASED!
            //e.g. when copying the first member of arrSource to a file use i = 0 (element index), length = 1 (NoM) 
            if (pSourceIndex > 0)
            {
                // Skipped at index 0, since no elements come before the removed block.
                try { Array.Copy(pArr, 0, arrClone, 0, pSourceIndex); }
                catch (Exception e) { pErrorMsg = pErrorMsg + @"removing " + pArr[pSourceIndex] + @": " + e.Message; }
            }

            // Copies the tail after the removed block; in the example that is from index 3 into
            // index 1, 5 - 2 - 1 = 2 elements.
            try { Array.Copy(pArr, (pSourceIndex + pLength), arrClone, pSourceIndex, (pArr.Length - pLength - pSourceIndex)); }
            catch (Exception e) { pErrorMsg = pErrorMsg + @"removing " + pArr[pSourceIndex] + @": " + e.Message; }

            pArr = arrClone;
        }

		/// <summary>
		/// Rounds to the nearest multiple of 10. Math.Round defaults to round-half-to-even, so 25
		/// gives 20, 35 gives 40 and -15 gives -20.
		/// </summary>
		public static int RoundOff(int i)
		{
			return ((int)Math.Round(i / 10.0)) * 10;
		}

		/// <summary>
		/// When the whole string does not parse, parses the text from the first to the last numeric
		/// character instead, so "abc12.5kg" yields 12.5. Returns false if no character is numeric.
		/// Parsing uses the current culture.
		/// </summary>
		public static Boolean TryParseDecimal(string value, out decimal result)
		{
			if (decimal.TryParse(value, out result)) { return true; }

			int i = 0;
			foreach (char c in value)
			{
                if (char.IsNumber(c))
					break;
                i++;
			}
			if (i >= value.Length) { return false; }
			int j = value.Length - 1;

			// Walks back from the end to the last numeric character; for "abc12.5kg" j stops at
			// index 6, giving the substring "12.5".
			for (int k = j; k > i; k--)
			{
                if (char.IsNumber(value[k]))
                    break;
                j = k-1;
			}
            if (j < i) { return false; }

            return decimal.TryParse(value.Substring(i, j - i + 1), out result);
        }

		/// <summary>
		/// Returns the characters in reverse order. With IgnoreLatinNumeralsPunctuation, each run
		/// of characters from 'A' to 'z', digits and punctuation keeps its original order, so
		/// "אב12" becomes "12בא". pScriptChangeFound is only ever set to true, so the caller must
		/// initialise it.
		/// </summary>
		public static String Reverse(String pInput, StringReverseOptions pOptions, ref Boolean pScriptChangeFound)
        {
            char[] charArray = pInput.ToCharArray();
            StringBuilder sbStringToReturn = new StringBuilder(pInput.Length);
			int subStrIndex = -1;
			int latinStart = -1;
            for (int i = charArray.Length - 1; i > -1; i--)
            {
                // The previous step found a Latin character at latinStart; scan left from i for
                // the rest of the run, leaving subStrIndex at its leftmost character.
                if (latinStart > -1)
                {
					for (int j = i; j > -1; j--)
                    {
						if ((charArray[j] <= 'z' && charArray[j] >= 'A') 
							|| char.IsNumber(charArray[j])
							|| char.IsPunctuation(charArray[j]))
						{
							subStrIndex = j;
						}
						else
                        {
							//This character would have to be a start symbol so the latin is over.
							break;
                        }
                    }
					if (subStrIndex == -1)
                    {
						//This is a special case where the numbers are over before the start symbol. (Name of the month right after start date.)
						sbStringToReturn.Append(charArray[latinStart]);
						// Only the one Latin character is kept, followed by the current character.
						sbStringToReturn.Append(charArray[i]);
					}
                    else
                    {
						//Reverse to end of latin substring and start again.
						sbStringToReturn.Append(pInput.Substring(subStrIndex, latinStart - subStrIndex + 1));
						// Setting i to the run's start makes the loop's decrement resume just left
						// of the copied run.
						i = subStrIndex;
						subStrIndex = -1;

					}
					latinStart = -1;
                }
                else if (pOptions == StringReverseOptions.IgnoreLatinNumeralsPunctuation 
					&& ((charArray[i] <= 'z' && charArray[i] >= 'A') 
						|| char.IsNumber(charArray[i]) 
						|| char.IsPunctuation(charArray[i])))
                {
					// Ignore latin until it the string ends.  Allow "," because that's a number seperator.
					latinStart = i;
                }
                else
                {
                    sbStringToReturn.Append(charArray[i]);

                    // Both bounds are exclusive. With the option on, this branch never sees Latin
                    // characters, because they go to the branch above.
                    if ((charArray[i] < 'z') && (charArray[i] > 'A'))
                    {
                        pScriptChangeFound = true;
                    }
                }
            }
            // A single Latin character at the very start is still waiting to be written.
            if (latinStart > -1)
            {
                sbStringToReturn.Append(charArray[latinStart]);
            }

            return sbStringToReturn.ToString();
        }

		/// <summary>
		/// Writes each character followed by a space, replacing characters above 1514 by their
		/// lowercase hexadecimal code, so "ab" becomes "a b ".
		/// </summary>
		public static String RenderUnicodeControlCharacters(String pInput)
		{
			StringBuilder sbOut = new StringBuilder(pInput.Length*3);

				foreach(char c in pInput)
				{
					if (c > 1514) { //Hebrew characters seem to make the compiler stop rendering.
						sbOut.Append(((int)c).ToString("x"));
					}
					else
					{ 
						sbOut.Append(c);
					}
					sbOut.Append(' ');
				}
 
			return sbOut.ToString();
		}

        public static String RenderUnicodeControlCharacters(String pInput, ref String pMessage)
        {
            uint iInputPosition = 0;
            ArrayList subStrPositions = new ArrayList();
			uint firstNotRTLIndex = uint.MaxValue;
			uint lastRTLposition = 0;
			String strOut = "";


			try
			{
				foreach (char ch in pInput)
                {
                    switch (ch)
                    {
                        case '\u202D':
						{
							// A new range starts after the control character unless the previous
							// one is still open, in which case this character closes it.
							if (subStrPositions.Count == 0 || ((Range)subStrPositions[subStrPositions.Count - 1]).To != 0)
							{
								if (pInput.Length >= iInputPosition + 1)
								{

									subStrPositions.Add(new Range(iInputPosition + 1, 0));
									if (firstNotRTLIndex > (iInputPosition + 1))
									{
										firstNotRTLIndex = iInputPosition + 1;
									}
								}
							}
							else
							{
								((Range)subStrPositions[subStrPositions.Count - 1]).To = iInputPosition;
							}
						}

							break;
                        case '\u202C':
                            // With no range recorded yet, the lookup at index -1 throws, and the
                            // outer catch turns that into a message and the unchanged input.
                            if (((Range)subStrPositions[subStrPositions.Count - 1]).To == 0)
                            {
                                ((Range)subStrPositions[subStrPositions.Count - 1]).To = iInputPosition;
                            }
                            else
                            {
                                pMessage = pMessage + "Found control character '" + ch + "' (\\u" + ((int)ch).ToString("x") + @") at position " + iInputPosition.ToString()
                                + " in " + pInput + " but it does not end a previous directional override. ";
                            }
                            break;
                        default:
                            // Other characters in this numeric range are only reported; they stay
                            // in the input.
                            if (ch >= 8204 && ch <= 8238)
                            {
                                pMessage = pMessage + "Found suspect control character '" + ch + "' (\\u" + ((int)ch).ToString("x") + @") at position " + iInputPosition.ToString()
                                + " in " + pInput + ". ";
                            }
                            break;

                    }
                    iInputPosition ++;
                }

				// Input without any override is returned as is.
				if (subStrPositions.Count == 0)
				{
					strOut = pInput;
					return strOut;
				}

				// An override left open runs to the end of the input, and lastRTLposition records
				// that end.
				if (((Range)subStrPositions[subStrPositions.Count - 1]).To == 0)
				{
					((Range)subStrPositions[subStrPositions.Count - 1]).To = (uint)pInput.Length;
					if (((uint)pInput.Length) > lastRTLposition)
                    {
						lastRTLposition = (uint)pInput.Length;
                    }
				}

				if (((Range)subStrPositions[subStrPositions.Count - 1]).To == 0)
				{
					throw new Exception("Array of reversal positions is not closed");
				}

				// Adds a leading range for characters before the first override, in front, so that
				// the last range is still the last override. With index 1 the input starts with
				// the override and nothing is added.
				if (firstNotRTLIndex > 1)
                {
					//Assume at least 1 non reversed character at the beginning of the string.
					subStrPositions.Insert(0, new Range(0,firstNotRTLIndex-1));
					pMessage = pMessage + "subStringPositions was set to begin with 0. ";
				}

				if (((uint)pInput.Length)-1 > lastRTLposition)
                {
					subStrPositions.Add(new Range(((Range)subStrPositions[subStrPositions.Count - 1]).To +1, (uint)pInput.Length));
				}

				subStrPositions.Sort();
				Boolean ignored = false;
				foreach(Range subStrPosition in subStrPositions )
				{
					// lastRTLposition is 0 until a range has been reversed. After that, when a
					// range starts more than one past it, the text between the two is copied as is
					// instead of reversing this range, and lastRTLposition stays unchanged.
					if (lastRTLposition > 0 && subStrPosition.From > (lastRTLposition+1))
                    {
						strOut = strOut + pInput.Substring((int)lastRTLposition+1, (int)(subStrPosition.From - lastRTLposition)-1);
                    }
                    else
                    {
						try
						{
							strOut = strOut + FileManager.Reverse(pInput.Substring((int)subStrPosition.From, (int)subStrPosition.To - (int)subStrPosition.From), StringReverseOptions.IgnoreLatinNumeralsPunctuation, ref ignored);
						}
						catch (Exception)
						{
							throw;
						}
						lastRTLposition = subStrPosition.To;
					}
				}

			}
			catch (Exception e)
			{
				// Lists the ranges as From-To pairs, drops the trailing comma, and keeps only the
				// first line of the exception message.
				StringBuilder sbPositions = new StringBuilder("subStrPositions {");
				if (subStrPositions.Count > 0)
				{
                    foreach (Range subStrPosition in subStrPositions)
                    {
						sbPositions.Append(subStrPosition.From.ToString() + "-" + subStrPosition.To.ToString() + ",");
                    }

					sbPositions.Remove(sbPositions.Length-1,1);
				}

				sbPositions.Append("} Input: " + pInput);

				int iNewLine = e.Message.IndexOf("\n");
				pMessage = pMessage  + "Exception: " + (iNewLine > -1 ? e.Message.Substring(0, iNewLine) : e.Message) + "... " + sbPositions.ToString();
				return pInput;
			}

			return strOut;
        }



		/// <summary>
		/// Creates a new COM instance on each call. The cast asks the object for the interface and
		/// throws InvalidCastException if it is unsupported.
		/// </summary>
		private static IInternetSecurityManager CreateInternetSecurityManager()
		{
			Type t = Type.GetTypeFromCLSID(new Guid(CLSID_InternetSecurityManager));
			return (IInternetSecurityManager)Activator.CreateInstance(t);
		}

		/// <summary>
		/// The zone number from MapUrlToZone is cast directly, so InternetZone's values must equal
		/// the numbers the manager uses.
		/// </summary>
		public static InternetZone GetUrlSecurityZone(string pUrl)
		{
			var ism = CreateInternetSecurityManager();
			UInt32 zone;
			ism.MapUrlToZone(pUrl, out zone, 0);
			return (InternetZone) zone;
		}

		public static ReturnCode SetZoneMapping(InternetZone pZone, String pPattern, InternetZoneMappingAction pFlags, ref String Message)
		{
			var ism = CreateInternetSecurityManager();
			// Masking through Int64 keeps only the low 32 bits, so a negative failure code
			// compares against HResult as its unsigned bit pattern.
			var result = (HResult)(((Int64) ism.SetZoneMapping((uint) pZone, pPattern, (uint) pFlags)) & 0xffffffff);
			switch (result)
			{
                // Each outcome appends to Message, so callers pass in the opening words of the
                // sentence.
                case HResult.S_OK:
                    Message = Message + " succeeded";
                    return ReturnCode.Success;
                case HResult.E_FAIL:
					Message = Message + " failed because the mapping already exists";
					return ReturnCode.Failure;
				case HResult.E_ACCESSDENIED:
					Message = Message + " failed because access was denied";
					return ReturnCode.Cancelled;
				default:
					Message = Message + " returned the unknown code of " + ((UInt32) result).ToString("X");
					return ReturnCode.Failure;
			}
		}


        // C# wrapper for IInternetSecurityManager::SetSecuritySite
        public static int SetSecuritySite(IntPtr pSite)
        {
            // A fresh manager instance receives the site, and its result code is returned
            // unchanged.
            var ism = CreateInternetSecurityManager();
			return  ism.SetSecuritySite(pSite);
        }
	}
}
