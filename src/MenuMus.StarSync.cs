/*
 * Inside a coroutine, reads three saved integers and, when the first is greater than the second,
 * posts them with a hash of the joined fields to a URL built from buildVersion. A reply of two
 * integers split by a cached delimiter overwrites the saved values if its second number is not
 * below the first saved count. Afterwards any positive saved value is shown in a named Text
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public partial class MenuMus : MonoBehaviour {
	IEnumerator getScoreGlobal(){
		int lastCount = SaveData.GetInt(ResourceLoader.GetCachedString(16824));
		int remoteCount = SaveData.GetInt(ResourceLoader.GetCachedString(18953));
		int localCount = SaveData.GetInt(ResourceLoader.GetCachedString(16802));

		// Posting only happens when the saved count is ahead of the remote one: 12 against 10
		// posts, while 10 against 10 skips to the display step.
		if (lastCount > remoteCount) {
		WWWForm loginForm = new WWWForm ();
        loginForm.AddField(ResourceLoader.GetCachedString(19451), fbRewardCount);
        loginForm.AddField(ResourceLoader.GetCachedString(19397), campaignId);
        loginForm.AddField(ResourceLoader.GetCachedString(19384), localCount);
        loginForm.AddField(ResourceLoader.GetCachedString(19390), lastCount);
        // The hash input joins the same four posted values, in the same order, with the same
        // separator, so changing either side changes the hash.
        loginForm.AddField(ResourceLoader.GetCachedString(19344), SaveData.HashKey(string.Concat(new object[]{fbRewardCount, ResourceLoader.GetCachedString(19203), campaignId, ResourceLoader.GetCachedString(19203), localCount, ResourceLoader.GetCachedString(19203), lastCount})));

        WWW hs_post = new WWW(buildVersion + ResourceLoader.GetCachedString(32435), loginForm);
        yield return hs_post;

        if (!string.IsNullOrEmpty(hs_post.error)){
            Debug.Log(hs_post.error);
	    }
              else if (hs_post.text != string.Empty && hs_post.text.IndexOf(ResourceLoader.GetCachedString(19201), StringComparison.CurrentCultureIgnoreCase) != -1){
							string[] chuoi = hs_post.text.Split (new string[]{ResourceLoader.GetCachedString(19201)}, StringSplitOptions.None);
							if(chuoi.Length==2){
							int scoreDB=0;
							int levelDB=0;
								// Part 0 is parsed as the level and part 1 as the score; nothing
								// is saved unless both parse and the score reaches lastCount, so a
								// score of 8 against lastCount 12 is ignored.
								if(int.TryParse(( chuoi [1]), out scoreDB) && int.TryParse(( chuoi [0]), out levelDB) && scoreDB>=lastCount){
									SaveData.SetInt(ResourceLoader.GetCachedString(16802),levelDB);
									SaveData.SetInt(ResourceLoader.GetCachedString(16824),scoreDB);
									SaveData.SetInt(ResourceLoader.GetCachedString(18953),scoreDB);
							}
						}
					}
		}

			// Runs whether the request was skipped, failed or succeeded; zero or negative values
			// leave the Text unchanged.
			if (SaveData.GetInt (ResourceLoader.GetCachedString(16802)) > 0) {
				GameObject.Find (ResourceLoader.GetCachedString(16816)).GetComponent<Text> ().text = "" + SaveData.GetInt (ResourceLoader.GetCachedString(16802));
			}

	}
}
