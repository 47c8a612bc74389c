/*
 * Loads and saves single XML snippet files under one base path, and builds a whole XML file by
 * splicing snippet files and plain values into a master template.
 */
using System.Text;

using System.IO;
using System;

namespace ZenmeTra.XML{
	
	public class XMLSnippetFactory
	{
		
		private string basePath;
		private IXmlDocSnippet currentSnippet;
		private string currentFile;
		
		public XMLSnippetFactory(string basepath)
		{
			this.basePath = basepath;
		}
		
		/// <summary>
		/// Creates a new snippet
		/// </summary>
		/// <param name="file">the file which contains the snippet</param>
		/// <returns>a new T</returns>
		public T loadSnippet<T>(string file) where T : IXmlDocSnippet
		{
			// Only the last loaded snippet and its file are remembered for saveSnippet; calling
			// saveSnippet before any loadSnippet throws because currentSnippet is null.
			this.currentFile = file;
			this.currentSnippet = Activator.CreateInstance<T>();
			this.currentSnippet.loadSnippet(this.basePath + this.currentFile);
			return (T) this.currentSnippet;
		}
		
		/// <summary>
		/// Persists a snippet to file
		/// </summary>
		public void saveSnippet()
		{
			this.currentSnippet.saveSnippet(this.basePath + this.currentFile);
		}
		
		public void buildXML(string masterfile, string destination, string[,] filereplacers, string[,] globalreplacers = null)
		{
			StringBuilder xml = new StringBuilder(File.ReadAllText(this.basePath + masterfile, Encoding.UTF8));
			
			// File replacements run first, so global placeholders are replaced inside inserted
			// snippets as well. Example: with {"%HEAD%","head.xml"} and {"%ID%","7"}, a %ID%
			// inside head.xml becomes 7.
			for (int i = 0; i < filereplacers.GetLength(0); i++)
			{
				xml = xml.Replace(filereplacers[i,0], File.ReadAllText(this.basePath + filereplacers[i,1]));
			}
			
			if (globalreplacers != null)
			{
				for (int i = 0; i < globalreplacers.GetLength(0); i++)
				{
					xml = xml.Replace(globalreplacers[i,0], globalreplacers[i, 1]);
				}
			}
			
			
			// destination is used as given, without basePath.
			FileStream fs = File.Create(destination);
			
			// convert string to stream
			byte[] input = System.Text.Encoding.UTF8.GetBytes(xml.ToString());
			
			fs.Write(input, 0, input.Length);
			fs.Flush();
			fs.Close();
		}
	}
}
