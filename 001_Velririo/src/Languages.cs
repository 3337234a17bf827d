using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class Languages : MonoBehaviour
{
	System.IO.StreamReader reader;
	string line;
    string localLang =Application.systemLanguage.ToString();
	int i, langIndex=0, pass=0;
    public string[] saperaterarry;
    public List<string> setTextlist = new List<string>();

	public List<string> langmeth{
		get{
			// Every read of this property rereads the file and appends to setTextlist.
			return setTextlist = changeLanguage ();

		}
		set{
			setTextlist = value;
		}
	}

	/// <summary>
	/// Returns the five '='-separated fields from the row picked by the system language's position
	/// in Langlist.
	/// </summary>
	List<string> changeLanguage(){
        localLang = Application.systemLanguage.ToString();

		// The order here is the row order in AllLangData.xml. Index 4 (Arabic) triggers reshaping.
		// An unlisted language leaves langIndex unchanged, starting at 0 (English).
		string[] Langlist = {"English","French","Italian","Russian","Arabic","Japanese","Turkish","Chinese","Korean","Portuguese","Spanish"};
		for(i=0;i<Langlist.Length;i++){
			if(localLang==Langlist[i])
			{
				langIndex=i;
			}
		}

        try
        {
            reader = new StreamReader(Application.persistentDataPath + "/AllLangData.xml", false);
        }
        catch (System.Exception e)
        {
            Debug.Log(" Error in localizationfile:  " + e);
            return setTextlist;
        }

        // Each pass reads two lines, one in the condition and one into line. pass counts passes, so
        // row langIndex is the second line of pass langIndex.
        while (reader.ReadLine() != null)
        {
                line = reader.ReadLine();
                if (line == null)
                {
                    Debug.Log("No data is find");

                }
                if (pass == langIndex)
                {
                    // Fields 0–4 are used, so a row with fewer than five parts throws
                    // IndexOutOfRangeException.
                    saperaterarry = line.Split('=');

                    if (langIndex == 4)

                    {

                        for (int n = 0; n < 5; n++)
                        {
                            // ArabicFixer reshapes the text so Arabic letters display joined.
                            setTextlist.Add(ArabicSupport.ArabicFixer.Fix(saperaterarry[n]));
                        }
                    }
                    else
                    {
                        setTextlist.Add(saperaterarry[0]);
                        setTextlist.Add(saperaterarry[1]);
                        setTextlist.Add(saperaterarry[2]);
                        setTextlist.Add(saperaterarry[3]);
                        setTextlist.Add(saperaterarry[4]);
                    }
                }
                pass++;
            }

            reader.Close();

        return setTextlist;

    }
}
