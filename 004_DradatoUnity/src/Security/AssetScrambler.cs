/*
 * Stores a file so that only its first line is encrypted and the rest stays readable, and rebuilds
 * the plain bytes from that form. scramble splits the file at its first CR or LF, then rewrites it
 * in place as the HEADER string, the body length as a 32-bit integer, the plain body bytes and
 * finally the first line through Cryptonite's encryption stream. checkHeader and both unscramble
 * overloads read those parts back in that order, so the writer and readers must change together.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using ZenmeTra.Security;
using Dradato.Unity.Debugging;


namespace Dradato.Unity.Security {
	public class AssetScrambler {
		private const String HEADER = "CRY7M";
		
		/// <summary>
		/// Bytes before the first CR or LF go to firstline; from that byte on, everything, the line
		/// break included, goes to otherlines. For "ab\ncd" firstline is "ab" and otherlines is
		/// "\ncd"; with no line break the whole file is the first line.
		/// </summary>
		private static void extractFirstLine(String filepath, out byte[] firstline, out byte[] otherlines){
		    byte LF = 10;
		    byte CR = 13;
		    byte[] content = File.ReadAllBytes(filepath);
		    // Where to store the lines
		    List<byte> line = new List<byte>(content.Length);
		    List<byte> rest = new List<byte>(content.Length);
		 
		    //convert to list
		    foreach (byte b in content) {
		        if (b != LF && b != CR && rest.Count == 0) {
		            line.Add(b);
		        } else {
		            rest.Add(b);
		        }
		    }
		    firstline = line.ToArray();
		    otherlines = rest.ToArray();
		}

		public static bool checkHeader(String filepath){
			// Any failure to open or read, such as a missing file or one too short for a string,
			// gives false instead of an exception.
			try{
			using(FileStream filestream = new FileStream(filepath, FileMode.Open, FileAccess.Read)){
				return checkHeader(filestream);
            }
        	}catch{
	           	return false;
	    	}
		}
	
		/// <summary>
		/// ReadString reads a length-prefixed string and moves the stream past it, which unscramble
		/// relies on to read the body length next.
		/// </summary>
		public static bool checkHeader(Stream reader){
      		String assetHeader = new BinaryReader(reader).ReadString();
      		if(HEADER.Equals(assetHeader)){
      			return true;
      		}
      		return false;
		}
	
		public static void scramble(String filepath, byte[] key) {
			byte[]  headline, bodylines;
			// The whole file is read into memory before the same file is opened for writing and
			// emptied.
			extractFirstLine(filepath, out headline, out bodylines);
			using(FileStream filestream = new FileStream(filepath, FileMode.OpenOrCreate, FileAccess.ReadWrite,FileShare.None)){
				// OpenOrCreate keeps existing content, so the file is cut to zero length first.
				filestream.SetLength(0);

				BinaryWriter writer = new BinaryWriter(filestream);
				writer.Write(HEADER);
				writer.Write(bodylines.Length);
			
				for (int i = 0; i < bodylines.Length; i++) {
                    filestream.WriteByte(bodylines[i]);
                }
                filestream.Flush();
                // Leaving this block disposes the CryptoStream, which writes the cipher's final
                // block.
                using(CryptoStream cs = Cryptonite.createEncryptionStream(key, filestream)){
                	for (int i = 0; i < headline.Length; i++) {
                    	cs.WriteByte(headline[i]);
                	}
				}
			}
		}
		
		/// <summary>
		/// For "ab\ncd" the file holds HEADER, 3, "\ncd" and the encrypted "ab"; the result is
		/// "ab\ncd" in a new stream at position 0. A wrong header is logged and gives an empty
		/// stream.
		/// </summary>
		public static MemoryStream unscramble(String filepath, byte[] key){
			MemoryStream msOutput = new MemoryStream();
					
			using(FileStream inputFileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read)){
				if(!checkHeader(inputFileStream)){
					UnityLogger.Instance.error("Unscramble - Wrong Header");
					return msOutput;
				}
				int bodyLength = new BinaryReader(inputFileStream).ReadInt32();
				// position marks the plain body; the encrypted first line starts bodyLength bytes
				// later and runs to the end.
				long position = inputFileStream.Position;

				inputFileStream.Position = position+bodyLength;
				
				int data;
				CryptoStream cryptStream = Cryptonite.createDecryptionStream(key, inputFileStream);
				while((data = cryptStream.ReadByte()) != -1){
					msOutput.WriteByte( (byte)data );
				}
				
				inputFileStream.Position = position;
				for(int i=0;i<bodyLength;i++){
					data = inputFileStream.ReadByte();
					msOutput.WriteByte( (byte)data );
				}
				msOutput.Flush();
				msOutput.Position = 0;
			}
			return msOutput;
		}

		/// <summary>
		/// Reads from the caller's stream at its current position and leaves it after the body; the
		/// caller keeps that stream.
		/// </summary>
		public static MemoryStream unscramble(MemoryStream scrambled, byte[] key){
			MemoryStream msOutput = new MemoryStream();			
				if(!checkHeader(scrambled)){
					UnityLogger.Instance.error("Unscramble - Wrong Header");
					return msOutput;
				}
				int bodyLength = new BinaryReader(scrambled).ReadInt32();
				long position = scrambled.Position;

				scrambled.Position = position+bodyLength;
				
				int data;
				CryptoStream cryptStream = Cryptonite.createDecryptionStream(key, scrambled);
				while((data = cryptStream.ReadByte()) != -1){
					msOutput.WriteByte( (byte)data );
				}
				
				scrambled.Position = position;
				for(int i=0;i<bodyLength;i++){
					data = scrambled.ReadByte();
					msOutput.WriteByte( (byte)data );
				}
				msOutput.Flush();
				msOutput.Position = 0;
			return msOutput;
		}
	}
}
