/*
 * Wraps AssetScrambler.unscramble as a ThreadedJob: the constructor stores the file name and key,
 * ThreadFunction runs the decryption, and the result is published through the volatile ms field
 * for getMemoryStream to read. ms stays null until a decryption has stored a stream, and is set to
 * null when one throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ZenmeTra.Security;
using ZenmeTra.Threading;
using Dradato.Unity.Debugging;

namespace Dradato.Unity.Security {
	
	public class ThreadedDecryptor : ThreadedJob {
		/// <summary>
		/// volatile so that a stream stored by the job's thread is seen by a thread calling
		/// getMemoryStream.
		/// </summary>
		protected volatile MemoryStream ms;

		protected string inputFilename;
		protected byte[] key;
		protected byte[] iv;

		[Obsolete]
		protected bool asString;
		
		
		[Obsolete("use Cryptonite.decryptString() or ThreadedDecryptor(string sInputFilename, string sKey, string sIv )")]
		public ThreadedDecryptor(string sInputFilename, byte[] sKey, byte[] sIv, bool asString){
			this.inputFilename = sInputFilename;
			this.key = sKey;
			this.iv = sIv;
			this.asString = asString;
		}
		
		public ThreadedDecryptor(string sInputFilename, byte[] sKey, byte[] sIv){
			this.inputFilename = sInputFilename;
			this.key = sKey;
			this.iv = sIv;
		}
		
		/// <summary>
		/// For subclasses that fill inputFilename, key and iv themselves.
		/// </summary>
		protected ThreadedDecryptor(){}

		protected override void ThreadFunction(){
			DecryptFileToMemory(inputFilename, key, iv);	
		}
		
		protected override void OnFinished(){
		}
		
		/// <summary>
		/// A missing file returns without touching ms. A wrong header yields an empty stream from
		/// AssetScrambler.unscramble, not null; exceptions are logged and store null.
		/// </summary>
		protected virtual void DecryptFileToMemory(string sInputFilename, byte[] sKey, byte[] sIv = null){
			// Holds the output file
			MemoryStream msOutput;
			
			if (!System.IO.File.Exists(sInputFilename)){			
				return;
			}

			try
			{
				msOutput = AssetScrambler.unscramble(sInputFilename, key);
				if(msOutput == null){
					UnityEngine.Debug.LogError("msOutput == null");
				}
			}
			catch (Exception e)
			{
				UnityLogger.Instance.error("ThreadedDecryptor: "+e.Message);
				msOutput = null;
			}
			ms = msOutput;
		}

		[Obsolete("use Cryptonite.decryptString() or ThreadedDecryptor.DecryptFileToMemory(string sInputFilename,string sKey,string sIv)")]
		protected virtual void DecryptFileToMemory(string sInputFilename, byte[] sKey, byte[] sIv, bool asString){
			// Holds the output file
			MemoryStream msOutput;
			if (!File.Exists(sInputFilename)){			
				return;
			}
			
			try
			{
				// Create a file stream to read the encrypted file back.
				using FileStream fsInput = new FileStream(sInputFilename, FileMode.Open, FileAccess.Read);

				// Create a symmetric algorithm.
				SymmetricAlgorithm alg = Cryptonite.RijndaelFactory(CipherMode.CBC, PaddingMode.PKCS7);

				// Create the streams used for decryption.
				using CryptoStream cryptoStream = Cryptonite.createDecryptionStream(alg, fsInput, sKey, sIv);
				if(asString){
					// Read the data out of the crypto stream.
					StreamReader reader = new StreamReader(cryptoStream);
					string text = reader.ReadToEnd();
					msOutput = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));
				}else{
					msOutput = new MemoryStream();
					// Read the data out of the crypto stream and copy into MemoryStream
					int data = 0;
					while ((data = cryptoStream.ReadByte()) != -1)
					{
						// Copy the character back to the memory stream.
						msOutput.WriteByte((byte)data);
					}
				}
				if(msOutput == null){
					UnityEngine.Debug.LogError("msOutput == null");
				}
			}
			catch (System.Exception e)
			{
				UnityLogger.Instance.error("ThreadedDecryptor: "+e.Message);
				msOutput = null;
			}

			ms = msOutput;
		}
		
		/// <summary>
		/// Null until a result is stored, and after a decryption that threw.
		/// </summary>
		public System.IO.MemoryStream getMemoryStream(){
			return ms;
		}
	}
}
