/*
 * Turns a folder tree into a single archive file, wraps an exported contacts file in an enclosing
 * element, asks the user what to do when saving a message over IMAP fails, and writes CSV text and
 * header rows for mail, calendar and contact exports. The archive writer first renames entries
 * whose path segments hold characters above code 128, replacing them with underscores and
 * repeating until a pass renames nothing. It then streams one data block per entry, one index
 * block per entry that points back at its data block, and a trailing section that locates the
 * index. The methods share the controller's state: csvWriter receives the header rows, the IMAP
 * prompt replaces imapClient and sets SkipFile and IMAPAppendAlertReturnFlag, and
 * iTotContactConverted supplies the contact count. Most methods catch exceptions and log them
 * through Log.WriteErrorLog with a short code; the CSV line builder drops them silently.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Foundation;
using AppKit;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Mapi;
using NReco.Csv;

namespace MacMBoxExport {
	public partial class ViewController : NSViewController {

		/// <summary>
		/// Reads every file and folder under strFolderPath and writes them into one new file at
		/// strOLMPath, which is created or overwritten. Entries are written twice in the same
		/// order: first as data blocks holding name, CRC, lengths and content, then as index blocks
		/// that repeat those fields and end with the stream offset of the matching data block. The
		/// method returns nothing; any failure is logged, and a failure partway through leaves a
		/// partly written output file.
		/// </summary>
		private void CreateOLMFile(string strFolderPath, string strOLMPath) {
			
			try {

				List<Int64> lstOffset = new List<Int64>();

				string[] subDirectories;

				string folderName=string.Empty;
				bool bIsDirFound = true;

				// Each pass scans the whole tree again, because a successful move changes the
				// paths of everything beneath the moved entry, and stale paths left in the current
				// list then fail to move and are only logged. The loop stops after a pass in which
				// no move succeeded, since bIsDirFound is set only after Directory.Move returns.
				while (bIsDirFound) {
					bIsDirFound = false;

					// AllDirectories lists files and folders at every depth, each as a full path
					// that begins with strFolderPath.
					subDirectories = Directory.GetFileSystemEntries(strFolderPath, "*", SearchOption.AllDirectories);
					for (Int32 iPos = 0; iPos < subDirectories.Length; iPos++) {
						string strMidRemoved = string.Empty;
						try {
							// Only the part below strFolderPath is looked at and renamed; the
							// folders above it are not the archive's.
							string strFilePath = subDirectories[iPos].Remove(0, strFolderPath.Length + 1);
							// strTemp collects the cleaned relative path, while strFilePath is
							// consumed one segment at a time.
							string strTemp = strFilePath;
							bool bRename = false;
							int lastIndex = 0;
							if (lastIndex != -1) {
								try {
									while (lastIndex != -1) {
										// Each iteration takes the text before the first slash as
										// a folder segment, checks it, then drops it and its
										// slash, until only the last segment is left for the else
										// branch.
										lastIndex = strFilePath.IndexOf("/");
										if (lastIndex != -1) {
											string strMiddle = strFilePath.Substring(0, lastIndex);
											if (ContainsUnicodeCharacter(strMiddle)) {
												string strMiddleBeforRemove = strMiddle;
												for (Int32 i = 0; i < strMiddle.Length; i++) {
													try {
														int counter = Convert.ToInt32(strMiddle[i]);
														// Characters with code 128 or below are kept;
														// Replace swaps every occurrence of a higher
														// character in the segment at once, so for "Ré" the
														// é becomes "_", giving "R_".
														if (counter > 128) {
															string removingChar = strMiddle.Substring(i, 1);
															strMiddle = strMiddle.Replace(removingChar, "_");
														}
													}
													catch (Exception exp) {
														string strMessage = string.Format("{0} exception caught", exp);
														Log.WriteErrorLog(" " + strMessage + " COF001");
													}
												}

												// The cleaned segment is put back into the full
												// relative path, so "Inbox/Ré/msg" becomes
												// "Inbox/R_/msg". Replace acts on every match, so
												// identical text elsewhere in the path changes as
												// well.
												strTemp = strTemp.Replace(strMiddleBeforRemove, strMiddle);
												bRename = true;
											}
											strFilePath = strFilePath.Remove(0, lastIndex + 1);
										}
										else {

											if (ContainsUnicodeCharacter(strFilePath)) {

												string strlast = strFilePath;
												for (Int32 i = 0; i < strFilePath.Length; i++) {
													try {
														int counter = Convert.ToInt32(strFilePath[i]);
														if (counter > 128) {
															string removingChar = strFilePath.Substring(i, 1);
															strFilePath = strFilePath.Replace(removingChar, "_");
														}
													}
													catch (Exception exp) {
														string strMessage = string.Format("{0} exception caught", exp);
														Log.WriteErrorLog(" " + strMessage + " COF002");
													}
												}
												// The last segment, the entry's own name, is cleaned
												// the same way and swapped into strTemp.
												strTemp = strTemp.Replace(strlast, strFilePath);
												bRename = true;
											}
											// This ends the segment loop after the last segment;
											// lastIndex is already -1 here, so the while condition
											// would end it as well.
											break;
										}
									}
								}
								catch (Exception exp) {
									string strMessage = string.Format("{0} exception caught", exp);
									Log.WriteErrorLog(" " + strMessage + " COF003");
								}
							}

							if (bRename) {
								// The entry moves from its listed full path to strFolderPath plus
								// the cleaned relative path. If the target already exists, or the
								// source already moved along with a parent in this pass, the call
								// throws and is logged under COF004.
								Directory.Move(subDirectories[iPos], strFolderPath + "/" + strTemp);
								bIsDirFound = true;
							}
						}
						catch (Exception exp) {
							string strMessage = string.Format("{0} exception caught", exp);
							Log.WriteErrorLog(" " + strMessage + " COF004");
						}
					}
				}
				// Listed again after renaming so the two write loops below see the final names.
				// Both loops walk this one array, so their entry order matches.
				subDirectories = Directory.GetFileSystemEntries(strFolderPath, "*", SearchOption.AllDirectories);

				using FileStream fs = System.IO.File.Create(strOLMPath);
				byte[] oldHeader = {80, 75, 3, 4, 45, 0, 0, 8, 0, 0 };

				Int32 iCount = 0;
				foreach (string subDir in subDirectories) {
					try {
						System.IO.FileInfo fiFile = new System.IO.FileInfo(subDir);
						string strFilename = string.Empty;
						// Stored names are relative to strFolderPath, and folder names gain a
						// trailing slash, so a folder "Inbox" directly under the root is written
						// as "Inbox/".
						strFilename = subDir.Remove(0, strFolderPath.Length +1);

						if (fiFile.Attributes.HasFlag(System.IO.FileAttributes.Directory)) {
							strFilename += "/";
						}
						iCount++;
						// The position is taken before the entry's first byte, so lstOffset holds
						// where each data block starts; the index loop reads these back by their
						// position in the list.
						Int64 iStreamPos = fs.Position;
						lstOffset.Add(iStreamPos);
						fs.Write(oldHeader, 0, 10);

						try {

							byte[] fullHeaderIdentifierversion141 = {35, 62, 167, 76};
							fs.Write(fullHeaderIdentifierversion141, 0, 4);
						}
						catch (Exception exp) {
							string strMessage = string.Format("{0} exception caught", exp);
							Log.WriteErrorLog(" " + strMessage + " COF05");
						}

						string transIn = string.Empty;
						Int32 iFileLen = 0;
						try {

							// Files get the CRC of their whole content and their byte length;
							// folders get four zero bytes and keep a length of 0.
							if (!fiFile.Attributes.HasFlag(System.IO.FileAttributes.Directory)) {
								byte[] byteArray = System.IO.File.ReadAllBytes(subDir);
								UInt32 crc2 = Crc32.CountCrc(byteArray);
								byte[] byteCrc2 = { 0, 0, 0, 0 };

								// The CRC is stored low byte first: a value of 0x11223344 is
								// written as 44 33 22 11.
								byteCrc2[3] = (byte)((crc2 >> 24) & 0xFF);
								byteCrc2[2] = (byte)((crc2 >> 16) & 0xFF);
								byteCrc2[1] = (byte)((crc2 >> 8) & 0xFF);
								byteCrc2[0] = (byte)(crc2 & 0xFF);

								fs.Write(byteCrc2, 0, 4);

								iFileLen = byteArray.Length;
								transIn = System.Text.Encoding.UTF8.GetString(byteArray);
							}
							else {
								byte[] byteCrc2 = { 0, 0, 0, 0 };

								fs.Write(byteCrc2, 0, 4);
							}
						}
						catch (Exception exp) {
							string strMessage = string.Format("{0} exception caught", exp);
							Log.WriteErrorLog(" " + strMessage + " COF06");
						}

						// Type and Flags section 8 bytes, all ff
						byte[] typeAndFlagSection = {255, 255, 255, 255, 255, 255, 255, 255};

						// Eight 0xFF bytes go into every data block, for files and folders alike.
						fs.Write(typeAndFlagSection, 0, 8);
						string newnamePath = strFilename;

						// The name length is the count of UTF-8 bytes written below, low byte
						// first in two bytes.
						short byteSectionFileNameLen = (short) (Encoding.UTF8.GetByteCount(newnamePath));
						byte byteFileNameSizeFirstByte = (byte)(byteSectionFileNameLen);
						fs.WriteByte(byteFileNameSizeFirstByte);
						byte byteFileNameSizeLastByte = (byte)(byteSectionFileNameLen >> 8);
						fs.WriteByte(byteFileNameSizeLastByte);
						byte[] byteFileNameTypeSection = {20, 0};

						fs.Write(byteFileNameTypeSection, 0, 2);

						byte[] byteandofileName = Encoding.UTF8.GetBytes(newnamePath);

						fs.Write(byteandofileName, 0, byteandofileName.Length);

						// Some identifiers

						byte[] byteFileNameSectionIdentifier = {1, 0, 16, 0};

						// Four fixed bytes follow the name, then the two length pairs below.
						fs.Write(byteFileNameSectionIdentifier, 0, 4);

						//Mail File Length settings section, it contains 2 identical section:

						byte[] byteNameValue = new byte[] {0, 0, 0, 0};

						// The content length uses the same low-byte-first order; a 300-byte file
						// gives 2C 01 00 00, and a folder gives four zero bytes.
						byteNameValue[3] = (byte)((iFileLen >> 24) & 0xFF);
						byteNameValue[2] = (byte)((iFileLen >> 16) & 0xFF);
						byteNameValue[1] = (byte)((iFileLen >> 8) & 0xFF);
						byteNameValue[0] = (byte)(iFileLen & 0xFF);

						fs.Write(byteNameValue, 0, 4);
						byte[] unknownSection = new byte[] {0, 0, 0, 0};

						fs.Write(unknownSection, 0, 4);

						//one of mentioned two identical section, for mail real length
						fs.Write(byteNameValue, 0, 4);
						fs.Write(unknownSection, 0, 4);

						//file content

						if (!fiFile.Attributes.HasFlag(System.IO.FileAttributes.Directory)) {
							// The content is read from disk again and written straight after the
							// length fields; folders add no content bytes.
							byte[] f3 = System.IO.File.ReadAllBytes(subDir);
							fs.Write(f3, 0, f3.Length);
						}
					}
					catch (Exception exp) {
						string strMessage = string.Format("{0} exception caught", exp);
						Log.WriteErrorLog(" " + strMessage + " COF07");
					}
				}

				// Marks where the index blocks begin; the trailing section records this offset and
				// the index size derived from it.
				Int64 lPosOfEnd = fs.Position;

				byte[] oldfooter = {80, 75, 1, 2, 45, 0, 10, 0, 0, 8, 0, 0 };

				// This is the index into lstOffset. It goes up for every entry, also one that
				// fails, so each index block points at its own entry's local block.
				Int32 iFooterFileSerialNumber = 0;
				iCount = 0;
				// The index pass repeats each entry's name, CRC and length fields, but with its
				// own prefix and type bytes, extra fixed fields before the name, and the data
				// block's offset at the end.
				foreach (string subDir in subDirectories) {
					try {
						System.IO.FileInfo fiFile = new System.IO.FileInfo(subDir);
						string strFilename = string.Empty;
						strFilename = subDir.Remove(0, strFolderPath.Length + 1);

						if (fiFile.Attributes.HasFlag(System.IO.FileAttributes.Directory)) {
							strFilename += "/";
						}
						iCount++;
						// Each index block starts with its own 12-byte prefix instead of the data
						// block's 10-byte one, followed by the same four fixed bytes.
						fs.Write(oldfooter, 0, 12);

						try {

							byte[] fullHeaderIdentifierversion141 = {35, 62, 167, 76};
							fs.Write(fullHeaderIdentifierversion141, 0, 4);
						}
						catch (Exception exp) {
							string strMessage = string.Format("{0} exception caught", exp);
							Log.WriteErrorLog(" " + strMessage + " COF07");
						}

						string transIn = string.Empty;

						Int32 iFileLen = 0;
						try {

							if (!fiFile.Attributes.HasFlag(System.IO.FileAttributes.Directory)) {
								// The file is read again here only to recompute its CRC and length
								// for the index block.
								byte[] byteArray = System.IO.File.ReadAllBytes(subDir);
								UInt32 crc2 = Crc32.CountCrc(byteArray);
								byte[] byteCrc2 = { 0, 0, 0, 0 };

								byteCrc2[3] = (byte)((crc2 >> 24) & 0xFF);
								byteCrc2[2] = (byte)((crc2 >> 16) & 0xFF);
								byteCrc2[1] = (byte)((crc2 >> 8) & 0xFF);
								byteCrc2[0] = (byte)(crc2 & 0xFF);

								fs.Write(byteCrc2, 0, 4);

								iFileLen = byteArray.Length;
								transIn = System.Text.Encoding.UTF8.GetString(byteArray);
							}
							else {
								byte[] byteCrc2 = { 0, 0, 0, 0 };

								fs.Write(byteCrc2, 0, 4);
							}
						}
						catch (Exception exp) {
							string strMessage = string.Format("{0} exception caught", exp);
							Log.WriteErrorLog(" " + strMessage + " COF08");
						}

						// Type and Flags section 8 bytes, all ff
						byte[] typeAndFlagSection = {255, 255, 255, 255, 255, 255, 255, 255};

						fs.Write(typeAndFlagSection, 0, 8);
						string newnamePath = strFilename;

						Int16 byteSectionFileNameLen = (Int16) (Encoding.UTF8.GetByteCount(newnamePath));
						byte byteFileNameSizeFirstByte = (byte)(byteSectionFileNameLen);
						fs.WriteByte(byteFileNameSizeFirstByte);
						byte byteFileNameSizeLastByte = (byte)(byteSectionFileNameLen >> 8);
						fs.WriteByte(byteFileNameSizeLastByte);
						byte[] byteFileNameTypeSection = {28, 0};

						fs.Write(byteFileNameTypeSection, 0, 2);
						// Eight zero bytes and then six fixed bytes sit between the name-length
						// field and the name, which the data blocks do not have.
						byte[] bytetype = new byte[8];
						fs.Write(bytetype, 0, 8);

						byte[] byteidentifier = {237, 65, 0xFF, 0xFF, 0xFF, 0xFF};
						fs.Write(byteidentifier, 0, 6);

						byte[] byteandofileName = Encoding.UTF8.GetBytes(newnamePath);

						fs.Write(byteandofileName, 0, byteandofileName.Length);

						// Some identifiers

						byte[] byteFileNameSectionIdentifier = {1, 0, 24, 0};

						fs.Write(byteFileNameSectionIdentifier, 0, 4);

						//Mail File Length settings section, it contains 2 identical section:

						byte[] byteNameValue = new byte[] {0, 0, 0, 0};

						byteNameValue[3] = (byte)((iFileLen >> 24) & 0xFF);
						byteNameValue[2] = (byte)((iFileLen >> 16) & 0xFF);
						byteNameValue[1] = (byte)((iFileLen >> 8) & 0xFF);
						byteNameValue[0] = (byte)(iFileLen & 0xFF);

						fs.Write(byteNameValue, 0, 4);
						byte[] unknownSection = new byte[] {0, 0, 0, 0};

						fs.Write(unknownSection, 0, 4);

						//one of mentioned two identical section, for mail real length
						fs.Write(byteNameValue, 0, 4);
						fs.Write(unknownSection, 0, 4);

						byte[] iOffsetByte = new byte[8];
						// The 64-bit offset of the data block is written low byte first; an offset
						// of 1000 (0x3E8) becomes E8 03 00 00 00 00 00 00.
						iOffsetByte[7] = (byte)((lstOffset[iFooterFileSerialNumber] >> 56) & 0xFF);
						iOffsetByte[6] = (byte)((lstOffset[iFooterFileSerialNumber] >> 48) & 0xFF);

						iOffsetByte[5] = (byte)((lstOffset[iFooterFileSerialNumber] >> 40) & 0xFF);
						iOffsetByte[4] = (byte)((lstOffset[iFooterFileSerialNumber] >> 32) & 0xFF);

						iOffsetByte[3] = (byte)((lstOffset[iFooterFileSerialNumber] >> 24) & 0xFF);
						iOffsetByte[2] = (byte)((lstOffset[iFooterFileSerialNumber] >> 16) & 0xFF);

						iOffsetByte[1] = (byte)((lstOffset[iFooterFileSerialNumber] >> 8) & 0xFF);
						iOffsetByte[0] = (byte)(lstOffset[iFooterFileSerialNumber] & 0xFF);

						fs.Write(iOffsetByte, 0, 8);
						iFooterFileSerialNumber++;
					}
					catch (Exception exp) {
						string strMessage = string.Format("{0} exception caught", exp);
						Log.WriteErrorLog(" " + strMessage + " COF09");
						iFooterFileSerialNumber++;
					}
				}

				// End of the index, captured before the trailing section is written; the trailing
				// section stores it and uses currentlength minus lPosOfEnd as the index size.
				Int64 currentlength = fs.Position;

				byte[] f11 = {80, 75, 6, 6, 44, 0, 0, 0, 0, 0, 0, 0, 45, 0, 10, 0 };

				try {
					fs.Write(f11, 0, f11.Length);
				}
				catch (Exception exp) {
					string strMessage = string.Format("{0} exception caught", exp);
					Log.WriteErrorLog(" " + strMessage + " COF010");
				}

				// w is a shared buffer of zeros, written below as padding in slices of 8, 4 and 3
				// bytes.
				byte[] w = {0, 0, 0, 0, 0, 0, 0, 0};
				fs.Write(w, 0, 8);

				byte[] byteCount = new byte[4];
				// The entry count is lstOffset.Count, the number of data blocks started. It is
				// written as four bytes plus four zeros, forming an 8-byte value, so 3 entries
				// give 03 00 00 00 00 00 00 00. It is written twice.
				byteCount[3] = (byte)((lstOffset.Count >> 24) & 0xFF);
				byteCount[2] = (byte)((lstOffset.Count >> 16) & 0xFF);
				byteCount[1] = (byte)((lstOffset.Count >> 8) & 0xFF);
				byteCount[0] = (byte)(lstOffset.Count & 0xFF);
				fs.Write(byteCount, 0, 4);
				fs.Write(w, 0, 4);

				fs.Write(byteCount, 0, 4);
				fs.Write(w, 0, 4);

				byte[] byteFooterLength = new byte[8];
				// Index size in 8 bytes, low byte first; with the index running from offset 5000
				// to 5300 this is 300, written 2C 01 00 00 00 00 00 00.
				byteFooterLength[7] = (byte)(((currentlength - lPosOfEnd) >> 56) & 0xFF);
				byteFooterLength[6] = (byte)(((currentlength - lPosOfEnd) >> 48) & 0xFF);
				byteFooterLength[5] = (byte)(((currentlength - lPosOfEnd) >> 40) & 0xFF);
				byteFooterLength[4] = (byte)(((currentlength - lPosOfEnd) >> 32) & 0xFF);

				byteFooterLength[3] = (byte)(((currentlength - lPosOfEnd) >> 24) & 0xFF);
				byteFooterLength[2] = (byte)(((currentlength - lPosOfEnd) >> 16) & 0xFF);
				byteFooterLength[1] = (byte)(((currentlength - lPosOfEnd) >> 8) & 0xFF);
				byteFooterLength[0] = (byte)((currentlength - lPosOfEnd) & 0xFF);

				fs.Write(byteFooterLength, 0, 8);

				byte[] byteOffsetOfEnd = new byte[8];
				// Next comes the start offset of the index, in the same byte order.
				byteOffsetOfEnd[7] = (byte)((lPosOfEnd >> 56) & 0xFF);
				byteOffsetOfEnd[6] = (byte)((lPosOfEnd >> 48) & 0xFF);
				byteOffsetOfEnd[5] = (byte)((lPosOfEnd >> 40) & 0xFF);
				byteOffsetOfEnd[4] = (byte)((lPosOfEnd >> 32) & 0xFF);

				byteOffsetOfEnd[3] = (byte)((lPosOfEnd >> 24) & 0xFF);
				byteOffsetOfEnd[2] = (byte)((lPosOfEnd >> 16) & 0xFF);
				byteOffsetOfEnd[1] = (byte)((lPosOfEnd >> 8) & 0xFF);
				byteOffsetOfEnd[0] = (byte)(lPosOfEnd & 0xFF);
				fs.Write(byteOffsetOfEnd, 0, 8);

				byte[] endFooter1 = {80, 75, 6, 7};

				try {
					fs.Write(endFooter1, 0, endFooter1.Length);
				}
				catch (Exception exp) {
					string strMessage = string.Format("{0} exception caught", exp);
					Log.WriteErrorLog(" " + strMessage + " COF011");
				}

				fs.Write(w, 0, 4);

				// The same 8-byte array is filled again, now with currentlength, the position
				// where the trailing section began.
				byteOffsetOfEnd[7] = (byte)((currentlength >> 56) & 0xFF);
				byteOffsetOfEnd[6] = (byte)((currentlength >> 48) & 0xFF);
				byteOffsetOfEnd[5] = (byte)((currentlength >> 40) & 0xFF);
				byteOffsetOfEnd[4] = (byte)((currentlength >> 32) & 0xFF);

				byteOffsetOfEnd[3] = (byte)((currentlength >> 24) & 0xFF);
				byteOffsetOfEnd[2] = (byte)((currentlength >> 16) & 0xFF);
				byteOffsetOfEnd[1] = (byte)((currentlength >> 8) & 0xFF);
				byteOffsetOfEnd[0] = (byte)(currentlength & 0xFF);
				fs.Write(byteOffsetOfEnd, 0, 8);

				// One byte with value 1 and three zero bytes follow the offset.
				fs.WriteByte(1);

				fs.Write(w, 0, 3);

				byte[] endFooter2 = {80, 75, 5, 6};

				try {
					fs.Write(endFooter2, 0, endFooter2.Length);
				}
				catch (Exception exp) {
					string strMessage = string.Format("{0} exception caught", exp);
					Log.WriteErrorLog(" " + strMessage + " COF012");
				}
				byte[] endFooter3 = {255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 0, 0 };

				try {
					fs.Write(endFooter3, 0, endFooter3.Length);
				}
				catch (Exception exp) {
					string strMessage = string.Format("{0} exception caught", exp);
					Log.WriteErrorLog(" " + strMessage + " COF013");
				}

				// Closing here flushes the file; the using declaration then disposes the already
				// closed stream.
				fs.Close();
			}
			catch (Exception exp) {
				string strMessage = string.Format("{0} exception caught", exp);
				Log.WriteErrorLog(" " + strMessage + " COF014");
			}
		}
		/// <summary>
		/// Copies source to destination wrapped in a contacts element, then deletes source, so it
		/// acts as a move that adds the enclosing tags. Both files are opened with FileShare.None,
		/// and destination is created or truncated. If anything throws, the error is logged and
		/// source is kept, because File.Delete runs only after every stream has closed without
		/// error.
		/// </summary>
		public void FMove(string source, string destination) {
			try {
				 const int bufSize = 512 * 1024;

				var buffer = new byte[bufSize];
				using (var input = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.None, bufSize)) {
					using (var reader = new BinaryReader(input)) {
						// open/create target stream
						using (var writer = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.None, bufSize)) {
							using (var outwriter = new BinaryWriter(writer)) {
								// The count attribute is read from iTotContactConverted at call
								// time; with a value of 3 the header is <contacts
								// xml:space="preserve" elementCount="3">.
								string strHeader = "<contacts xml:space=\"preserve\" elementCount=\"";
								strHeader += iTotContactConverted + "\"" + ">";
								// BinaryWriter.Write with a byte array writes the raw bytes with
								// no length prefix, so the tags land in the output as plain UTF-8
								// text without a byte order mark.
								outwriter.Write(Encoding.UTF8.GetBytes(strHeader));
								while (true) {
									// Copies in chunks of up to 512 KiB; Read returns 0 only at
									// the end of the source, which ends the loop before the
									// closing tag is written.
									var count = reader.Read(buffer, 0, bufSize);
									if (count == 0)
										break;
									outwriter.Write(buffer, 0, count);
								}
								string strFooter = "</contacts>";
								outwriter.Write(Encoding.UTF8.GetBytes(strFooter));
							}
						}
					}
				}


				File.Delete(source);
			}
			catch (Exception ex) { string strMessage = string.Format("{0} exception caught", ex); Log.WriteErrorLog(" " + strMessage + " FM01"); }

		}
		/// <summary>
		/// Shows a modal warning with Abort, Retry and Ignore and records the choice through
		/// SkipFile and IMAPAppendAlertReturnFlag. Retry disposes the current imapClient, builds a
		/// new one from the stored host, port and credentials, and sets the flag to 0; Abort sets
		/// SkipFile and sets the flag to 1; Ignore sets only the flag to 1.
		/// </summary>
		public void IMAPAppendAlert() {

			try {

				string msg = "Some problem encountered while saving the message, Connection lost. Try Again?";
				NSAlert alert1 = new NSAlert() {
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					InformativeText = msg,
					MessageText = @"Message Saving failed"
				};

				alert1.AddButton("Abort");
				alert1.AddButton("Retry");
				alert1.AddButton("Ignore");
				// RunModal returns 1000 for the first added button, 1001 for the second and 1002
				// for the third, so the checks below follow the AddButton order.
				nint iResponseVa = alert1.RunModal();

				if (iResponseVa == 1000) {
					SkipFile = true;
					IMAPAppendAlertReturnFlag = 1;
				}
				if (iResponseVa == 1001) {
					imapClient.Dispose();
					int iIMAPPort = 993;
					// The stored IMAPPort text replaces the 993 default. This parse runs outside
					// the inner try, so a value that fails to parse goes to the outer catch, which
					// sets the flag to 0 after the old client has already been disposed.
					iIMAPPort = int.Parse(IMAPPort);

					try {
						// For the export types checked here, the port is forced to 993 and the
						// host is taken from Constants; the literal 11 and OFFICE365 both use
						// OUTLOOK_HOST. Any other type keeps IMAPHost and the parsed port.
						if (iExportType == Constants.GMAIL) {
							iIMAPPort = 993;
							IMAPHost = Constants.GMAIL_HOST;
						}
						if (iExportType == 11) {
							iIMAPPort = 993;
							IMAPHost = Constants.OUTLOOK_HOST;
						}

						if (iExportType == Constants.YAHOO) {
							iIMAPPort = 993;
							IMAPHost = Constants.YAHOO_HOST;
						}

						if (iExportType == Constants.OFFICE365) {
							iIMAPPort = 993;
							IMAPHost = Constants.OUTLOOK_HOST;
						}
						// The replacement client is stored in the shared imapClient field. If
						// building it throws, the inner catch logs the error and
						// IMAPAppendAlertReturnFlag keeps its earlier value.
						imapClient = (new ImapClient(IMAPHost,iIMAPPort,IMAPEmail, IMAPPass));
						imapClient.Timeout = 40000;
						imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto | SecurityOptions.SSLExplicit | SecurityOptions.SSLImplicit;
						// Set to 0 only once the new client and its options are in place.
						IMAPAppendAlertReturnFlag = 0;
					}
					catch (Exception exp) { string strMessage = string.Format("{0} exception caught", exp); Log.WriteErrorLog(" " + strMessage + " in VC.IAA01"); }
				}
				if (iResponseVa == 1002) {
					IMAPAppendAlertReturnFlag = 1;
				}
			}
			catch (Exception exp) { string strMessage = string.Format("{0} exception caught", exp); Log.WriteErrorLog(" " + strMessage + " in VC.IAA02"); IMAPAppendAlertReturnFlag = 0; }
		}
		/// <summary>
		/// Builds one comma-separated line with six quoted fields: delivery time, subject, body,
		/// sender address, To and Cc, each followed by a comma, including the last. Each field has
		/// its own try, so a property that throws, or is null and makes Replace throw, yields an
		/// empty quoted field while the remaining fields still run. For example, a subject of Say
		/// "hi" gives "Say ""hi""",.
		/// </summary>
		private string GetEmailCSVString(Aspose.Email.Mapi.MapiMessage mapiMessageItem) {
			string message = string.Empty;
			try {
				char ch = '"';
				char delimeter = ',';
				try {
					DateTime dt = mapiMessageItem.DeliveryTime;
					// The date uses DateTime.ToString with the current culture's format; the
					// quotes keep any comma or space in it inside the field.
					message = message + ch + dt.ToString() + ch + delimeter;
				}
				catch {
					message = message + ch + ch + delimeter;
				}
				try { message = message + ch + mapiMessageItem.Subject.Replace("\"", "\"\"") + ch + delimeter; }
				catch { message = message + ch + ch + delimeter; }

				try {
					string strbody = mapiMessageItem.Body;

					// Quotes are doubled in every field, as CSV requires.
					strbody = strbody.Replace("\"", "\"\"");
					message = message + ch + strbody + ch + delimeter;
				}
				catch {
					message = message + ch + ch + delimeter;
				}
				try { message = message + ch + mapiMessageItem.SenderEmailAddress.Replace("\"", "\"\"") + ch + delimeter; }
				catch { message = message + ch + ch + delimeter; }
				try { message = message + ch + mapiMessageItem.DisplayTo.Replace("\"", "\"\"") + ch + delimeter; }
				catch { message = message + ch + ch + delimeter; }
				try { message = message + ch + mapiMessageItem.DisplayCc.Replace("\"", "\"\"") + ch + delimeter; }
				catch { message = message + ch + ch + delimeter; }
			}
			catch { }
			// A failure outside the field blocks returns whatever part of the line was built up to
			// that point.
			return message;

		}
		/// <summary>
		/// Writes one header row of ten column names through the shared csvWriter, in the order of
		/// these calls; NextRecord ends the row. A failure is logged, and fields written before it
		/// stay in the output.
		/// </summary>
		public void WriteCSVHeaderEmail() {
			try {
				csvWriter.WriteField("Date");
				csvWriter.WriteField("Subject");
				csvWriter.WriteField("Body1");
				csvWriter.WriteField("Body2");
				csvWriter.WriteField("Body3");
				csvWriter.WriteField("From:");
				csvWriter.WriteField("To:");
				csvWriter.WriteField("CC:");
				csvWriter.WriteField("Attachments:");
				csvWriter.WriteField("Attachments Path:");

				csvWriter.NextRecord();
			}
			catch (Exception exp) { string strMessage = string.Format("{0} exception caught", exp); Log.WriteErrorLog(" " + strMessage + " in VC.WCHE.01"); }
		}

		/// <summary>
		/// Writes the twelve calendar column names listed in the comment below, in that order, as
		/// one header row.
		/// </summary>
		public void WriteCSVHeaderCal() {
			try {
				//Subject,Start Date,End Date,All day event,Reminder on/off,Reminder Time,Required Attendees,Meeting Workspace URL,Billing Information,Categories,Location,Mileage

				csvWriter.WriteField("Subject");
				csvWriter.WriteField("Start Date");
				csvWriter.WriteField("End Date");
				csvWriter.WriteField("All day event");
				csvWriter.WriteField("Reminder on/off");
				csvWriter.WriteField("Reminder Time");
				csvWriter.WriteField("Required Attendees");
				csvWriter.WriteField("Meeting Workspace URL");
				csvWriter.WriteField("Billing Information");
				csvWriter.WriteField("Categories");
				csvWriter.WriteField("Location");
				csvWriter.WriteField("Mileage");


				csvWriter.NextRecord();
			}
			catch (Exception exp) { string strMessage = string.Format("{0} exception caught", exp); Log.WriteErrorLog(" " + strMessage + " in VC.WCHCal.01"); }
		}

		/// <summary>
		/// Writes the contact column names as one header row, in the order given in the comment
		/// below: name and company fields, then three address blocks, phone numbers and other
		/// details. NextRecord ends the row, and a failure is logged after any fields already
		/// written.
		/// </summary>
		public void WriteCSVHeaderCon() {

			//Title,First Name,Middle Name,Last Name,Suffix,Company,Department,Job Title,Business Street,Business Street 2,
			//Business Street 3,Business City,Business State,Business Postal Code,Business Country/Region,
			//Home Street,Home Street 2,Home Street 3,Home City,Home State,Home Postal Code,Home Country/Region,
			//Other Street,Other Street 2,Other Street 3,Other City,Other State,Other Postal Code,Other Country/Region,
			//Assistant's Phone,Business Fax,Business Phone,Business Phone 2,Callback,
			//Car Phone,Company Main Phone,Home Fax,Home Phone,Home Phone 2,ISDN,Mobile Phone,Other Fax,Other Phone,Pager,
			//Primary Phone,Radio Phone,TTY/TDD Phone,Telex,Account,Anniversary,Assistant's Name,Billing Information,Birthday,
			//Business Address PO Box,Categories,Children,Directory Server,E-mail Address,E-mail Type,E-mail Display Name,
			//E-mail 2 Address,E-mail 2 Type,E-mail 2 Display Name,E-mail 3 Address,E-mail 3 Type,E-mail 3 Display Name,Gender,
			//Government ID Number,Hobby,Home Address PO Box,Initials,Internet Free Busy,Keywords,Language,Location,
			//Manager's Name,Mileage,Notes 1,Notes 2,Notes 3,Office Location,
			//Organizational ID Number,Other Address PO Box,Priority,Private,Profession,Referred By,
			//Sensitivity,Spouse,User 1,User 2,User 3,User 4,Web Page
			try {

				csvWriter.WriteField("Title");
				csvWriter.WriteField("First Name");
				csvWriter.WriteField("Middle Name");
				csvWriter.WriteField("Last Name");
				csvWriter.WriteField("Suffix");
				csvWriter.WriteField("Company");
				csvWriter.WriteField("Department");
				csvWriter.WriteField("Job Title");

				csvWriter.WriteField("Business Street");
				csvWriter.WriteField("Business Street 2");
				csvWriter.WriteField("Business Street 3");
				csvWriter.WriteField("Business City");
				csvWriter.WriteField("Business State");
				csvWriter.WriteField("Business Postal Code");
				csvWriter.WriteField("Business Country/Region");

				csvWriter.WriteField("Home Street");
				csvWriter.WriteField("Home Street 2");
				csvWriter.WriteField("Home Street 3");
				csvWriter.WriteField("Home City");
				csvWriter.WriteField("Home State");
				csvWriter.WriteField("Home Postal Code");
				csvWriter.WriteField("Home Country/Region");

				csvWriter.WriteField("Other Street");
				csvWriter.WriteField("Other Street 2");
				csvWriter.WriteField("Other Street 3");
				csvWriter.WriteField("Other City");
				csvWriter.WriteField("Other State");
				csvWriter.WriteField("Other Postal Code");
				csvWriter.WriteField("Other Country/Region");

				csvWriter.WriteField("Assistant's Phone");
				csvWriter.WriteField("Business Fax");
				csvWriter.WriteField("Business Phone");
				csvWriter.WriteField("Business Phone 2");
				csvWriter.WriteField("Callback");
				csvWriter.WriteField("Car Phone");
				csvWriter.WriteField("Company Main Phone");
				csvWriter.WriteField("Home Fax");
				csvWriter.WriteField("Home Phone");
				csvWriter.WriteField("Home Phone 2");
				csvWriter.WriteField("ISDN");
				csvWriter.WriteField("Mobile Phone");
				csvWriter.WriteField("Other Fax");
				csvWriter.WriteField("Other Phone");
				csvWriter.WriteField("Pager");
				csvWriter.WriteField("Primary Phone");
				csvWriter.WriteField("Radio Phone");
				csvWriter.WriteField("TTY/TDD Phone");
				csvWriter.WriteField("Telex");

				csvWriter.WriteField("Account");
				csvWriter.WriteField("Anniversary");
				csvWriter.WriteField("Assistant's Name");
				csvWriter.WriteField("Billing Information");
				csvWriter.WriteField("Birthday");
				csvWriter.WriteField("Business Address PO Box");
				csvWriter.WriteField("Categories");
				csvWriter.WriteField("Children");
				csvWriter.WriteField("Directory Server");
				csvWriter.WriteField("E-mail Address");
				csvWriter.WriteField("E-mail Type");
				csvWriter.WriteField("E-mail Display Name");
				csvWriter.WriteField("E-mail 2 Address");
				csvWriter.WriteField("E-mail 2 Type");
				csvWriter.WriteField("E-mail 2 Display Name");
				csvWriter.WriteField("E-mail 3 Address");
				csvWriter.WriteField("E-mail 3 Type");
				csvWriter.WriteField("E-mail 3 Display Name");
				csvWriter.WriteField("Gender");
				csvWriter.WriteField("Government ID Number");
				csvWriter.WriteField("Hobby");
				csvWriter.WriteField("Home Address PO Box");
				csvWriter.WriteField("Initials");
				csvWriter.WriteField("Internet Free Busy");
				csvWriter.WriteField("Keywords");
				csvWriter.WriteField("Language");
				csvWriter.WriteField("Location");
				csvWriter.WriteField("Manager's Name");
				csvWriter.WriteField("Mileage");
				csvWriter.WriteField("Notes 1");
				csvWriter.WriteField("Notes 2");
				csvWriter.WriteField("Notes 3");
				csvWriter.WriteField("Office Location");
				csvWriter.WriteField("Organizational ID Number");
				csvWriter.WriteField("Other Address PO Box");
				csvWriter.WriteField("Priority");
				csvWriter.WriteField("Private");
				csvWriter.WriteField("Profession");
				csvWriter.WriteField("Referred By");
				csvWriter.WriteField("Sensitivity");
				csvWriter.WriteField("Spouse");
				csvWriter.WriteField("User 1");
				csvWriter.WriteField("User 2");
				csvWriter.WriteField("User 3");
				csvWriter.WriteField("User 4");
				csvWriter.WriteField("Web Page");


				csvWriter.NextRecord();
			}
			catch (Exception exp) { string strMessage = string.Format("{0} exception caught", exp); Log.WriteErrorLog(" " + strMessage + " in VC.WCHCon.01"); }
		}
	}
}
