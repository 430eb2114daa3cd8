/*
 * Posts the name, score, combo, misses and song as form fields to url, then, after the yield, logs
 * any error that the request reports.
 */
using UnityEngine;
using System.Collections;

//Sends a result to the score server.
public class UnityScoreUploader {
	public static string url = "http://localhost:8080/score";

	public static IEnumerator UploadScore(string name, long score, int combo, int misses, string song) {
		WWWForm form = new WWWForm();
		form.AddField("name", name);
		form.AddField("score", score.ToString());
		form.AddField("combo", combo.ToString());
		form.AddField("misses", misses.ToString());
		form.AddField("song", song);
		WWW www = new WWW(url, form);
		// The coroutine resumes here once the request has finished.
		yield return www;
		if(www.error != null) {
			Debug.Log("Score upload failed: " + www.error);
		}
	}
}
