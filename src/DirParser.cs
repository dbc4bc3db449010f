using UnityEngine;
using System;

using System.IO;
using System.Xml.Serialization;
 
 
 
/// <summary>
/// Walks a directory tree depth-first and reports each matching file path to the callback.
/// </summary>
internal class DirParser {

	public delegate  void OnFile( string name );

	public OnFile m_callback {get;set;}

	public DirParser( String url, OnFile callback, String wildcard ){
		//  params
		m_callback = callback; 

		//  init
		ProcessDirectory( url, wildcard );
	}

	public void ProcessDirectory(string targetDirectory) 
	{
		// Process the list of files found in the directory.
		ProcessDirectory( targetDirectory, "*.*" );
	}

	public void ProcessDirectory(string targetDirectory, string wildcard) 
	{
		// Process the list of files found in the directory.
		string [] fileEntries = Directory.GetFiles(targetDirectory);
		foreach(string fileName in fileEntries)
		{
			// The wildcard is an extension without a dot, such as "xml". Only the literal "*.*"
			// matches every file; other glob patterns are not expanded.
			if ( wildcard == "*.*" || fileName.EndsWith( "."+wildcard ) )
				ProcessFile(fileName);
		}
		
		// Recurse into subdirectories of this directory.
		string [] subdirectoryEntries = Directory.GetDirectories(targetDirectory);
		foreach(string subdirectory in subdirectoryEntries)
			ProcessDirectory(subdirectory, wildcard );
	}

	private void ProcessFile(string path) 
	{
		m_callback( path );
	}
   
}
