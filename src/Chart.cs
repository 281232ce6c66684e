/*
 * Loads a note chart for a level and music id, either from Resources or from a file under
 * persistentDataPath, depending on flag. The text is decrypted with DesCipher and parsed as XML
 * whose root "ObdetroChart" must have exactly two children: metadata, then notes. Loading runs as
 * a coroutine, so callers start it with StartLoad and poll IsLoaded before using the getters. On a
 * failed decrypt, parse or id check, the cached file is deleted and IsCacheCleared turns true.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Globalization;
using System.IO;

public class Chart : MonoBehaviour {

	/// <summary>
	/// One row per child of the notes node, with columns time, length, note and type.
	/// </summary>
	float[,] chartdata;

	float chartTime;

	bool load;

	bool chartError;

	/// <summary>
	/// Counts idSong and idMusica elements seen. Non-resource charts need at least 2, or they are
	/// rejected.
	/// </summary>
	int chartError2;
	
	bool fileErased;

	string musica = string.Empty;

	string level = string.Empty;

	/// <summary>
	/// Invariant culture, so "0.5" parses the same on devices whose locale uses a decimal comma.
	/// </summary>
	NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;

	public void StartLoad(int levelChart, string musicaS, int flag)
	{
		StartCoroutine(chartWWW(levelChart, musicaS, flag));
	}

	private IEnumerator chartWWW(int levelChart, string musicaS, int flag)
	{
		int xNode = 0;
		XmlNode xNode1 = null;
		XmlNode xNode2 = null;

		XmlDocument xmlDoc = new XmlDocument(); // xmlDoc is the new xml document.
		
	    TextAsset chartLevel = new TextAsset();
		string chartLevelTxt = string.Empty;

		// Local file
		if(flag == int.Parse(ResourceLoader.GetCachedString(19004)))
		{
		    // The level number and music id are concatenated. For example, level 12 with music "a"
		    // loads "Charts/12a".
		    chartLevel = Resources.Load("Charts/"+levelChart+musicaS) as TextAsset;
	    	chartLevelTxt = chartLevel.text;
		}
		// Files on persistent -> txt no aparelho
		else if(flag == int.Parse(ResourceLoader.GetCachedString(19206)) || flag == int.Parse(ResourceLoader.GetCachedString(20705)) || flag == 3 || flag == int.Parse(ResourceLoader.GetCachedString(23624)))
		{
			string path = "file://"+Application.persistentDataPath+ResourceLoader.GetCachedString(17691)+SaveData.HashKey(ResourceLoader.GetCachedString(17664)+levelChart+musicaS)+ResourceLoader.GetCachedString(16449);

			WWW offlineFile = new WWW(path);

			// The WWW request is polled once per frame until it finishes.
			while(!offlineFile.isDone)
			{
				yield return null;
			}

			chartLevelTxt = offlineFile.text;
		}
		

		// Protect the chart file
		string passChart = "marique";
		string decryptTxt = string.Empty;
		
		DesCipher tempC = new DesCipher();

		// The return value is ignored. On failure decryptTxt stays empty, LoadXml throws, and the
		// catch below handles it.
		tempC.DecryptStringFromBytes(chartLevelTxt, passChart, out decryptTxt);

		try
        {
        	// Load XML data into XML document
			xmlDoc.LoadXml(decryptTxt);
        }
        catch(System.Exception e)
        {
            chartError = true;

            removeMusic(levelChart);

			Debug.Log("UNITYGF // Chart file: "+e.Message);

			yield break;
        }

		// Reading XML data nodes gets all info, if find errors, stops ObdetroChart
		XmlNode moduleNode = xmlDoc.LastChild;

		// LastChild is used, so an XML declaration before the root element is skipped.
		if (moduleNode.Name != "ObdetroChart") { xNode = 0; }
		else { xNode = 1; }

		if (xNode == 1 && moduleNode.ChildNodes.Count == 2) {
		    xNode1 = moduleNode.ChildNodes.Item(0);  // Node inside moduleNode ObdetroChart that has the level
		    xNode2 = moduleNode.ChildNodes.Item(1);  // Node inside moduleNode ObdetroChart that has the notes info
		}
		else
		{
		    xNode = 0;
		}
		

		// If found both XML nodes goes to inside and gets the element with the music info
		if (xNode == 1)
		{
		    for (int i = 0; i < xNode1.ChildNodes.Count; i++)
		    {
		        string nome1 = xNode1.ChildNodes.Item(i).Name;
		        string attr1 = xNode1.ChildNodes.Item(i).InnerText;

		        if (nome1 == "musica") { musica = attr1; }
				if (nome1 == "level") { level = attr1; }
				if (nome1 == "chartTime") { chartTime = float.Parse(attr1, numberFormat); }

				if(flag != int.Parse(ResourceLoader.GetCachedString(19004)))
				{
					if (nome1 == "idSong") { chartError2++; if(levelChart != int.Parse(attr1)) {chartError = true;} }
					if (nome1 == "idMusica") { chartError2++; if(musicaS != attr1) {chartError = true;} }
				}
		    }
		}
        
        Debug.Log("UNITYGF // Chart Error: "+chartError);

		// For example, a non-resource chart with idSong but no idMusica ends with chartError2 = 1
		// and is rejected.
		if(flag != int.Parse(ResourceLoader.GetCachedString(19004)) && chartError2 < 2) {chartError = true;}

		if(chartError)
		{
			removeMusic(levelChart);
		}
		else
		{
			// Get all notes and bars and place in an array (from inside XmlNode)
			chartdata = new float[xNode2.ChildNodes.Count, 4];
	    
		    for (int i = 0; i < xNode2.ChildNodes.Count; i++)
		    {
				chartdata[i, 0] = float.Parse(xNode2.ChildNodes.Item(i).Attributes["time"].Value, numberFormat);
				chartdata[i, 1] = float.Parse(xNode2.ChildNodes.Item(i).Attributes["length"].Value, numberFormat);
				chartdata[i, 2] = float.Parse(xNode2.ChildNodes.Item(i).Attributes["note"].Value, numberFormat);
				chartdata[i, 3] = float.Parse(xNode2.ChildNodes.Item(i).Attributes["type"].Value, numberFormat);
		    }


		    load = true;
		}
	}

	public float GetValue(int i, int x)
	{
		return chartdata[i, x];
	}

	public int GetRowCount()
	{
		// Length counts every element of the 2-D array. For example, 40 elements divided by 4
		// columns gives 10 rows.
		return chartdata.Length/4;
	}

	public float GetStep()
	{
		return chartTime;
	}

	public string GetLabel()
	{
		return (musica+"/"+level);
	}

	public bool IsLoaded()
	{
		return load;
	}

	// Erased file because of Error log correction
	public bool IsCacheCleared()
	{
		return fileErased;
	}

	/// <summary>
	/// Cached file names are hashed. Ids of 1000 and above get an extra cached suffix before
	/// hashing.
	/// </summary>
	void removeMusic(int x)
	{
		string namefile;

		if(x < 1000)
		{
			namefile = SaveData.HashKey(ResourceLoader.GetCachedString(17664)+x);
		}
		else
		{
			namefile = SaveData.HashKey(ResourceLoader.GetCachedString(17664)+x+ResourceLoader.GetCachedString(17668));
		}
			
		if(File.Exists(Application.persistentDataPath +ResourceLoader.GetCachedString(17691)+namefile+ResourceLoader.GetCachedString(16449)))
		{
			File.Delete(Application.persistentDataPath +ResourceLoader.GetCachedString(17691)+namefile+ResourceLoader.GetCachedString(16449));
		}

		// Set even when no file existed to delete.
		fileErased = true;

	}
}
