/*
 * Parses one level row into four star thresholds and their fill speeds, then models filling as
 * piecewise-linear. Segment i runs from the previous threshold up to starPercent[i] at
 * starSpeed[i]. listT holds each segment's duration; GetPercentByTime walks it to turn elapsed
 * time into a fill amount, and GetPerfectDuration sums it.
 */
using UnityEngine;

public class LevelData
{
	public int index;
	public int id;
	public string description = string.Empty; 
	public float[] starPercent;
	public float[] starSpeed;
	public float threshold;
	public float extraX;
	public float ballMaxTime;
	float[] listT;

	public LevelData(string[] str) {
		Parse(str);
	}

	public LevelData Parse(string[] str) {
		starPercent = new float[4];
        starSpeed = new float[4];
		id = int.Parse(str[0]);
		for(int i = 0, cnt = starPercent.Length; i < cnt; i++) {
			starPercent[i] = float.Parse(str[i+1]);
		}
		for(int i = 0, cnt = starSpeed.Length; i < cnt; i++) {
			starSpeed[i] = float.Parse(str[i + 5]);
		}
		threshold = float.Parse(str[9]);
        description = MyUtils.ParseString(str[10]);
        extraX = float.Parse(str[11]);
        ballMaxTime = float.Parse(str[12]);
		listT = new float[4];
		float lastP = 0;
		for(int i = 0, cnt = listT.Length; i < cnt; i++) {
			// For example, thresholds 20 and 50 at speeds 10 and 5 give durations 2 and 6.
			listT[i] = (starPercent[i] - lastP)/starSpeed[i];
			lastP = starPercent[i];
		}
		return this;
	}

	public float GetSpeedByPercent(float p) {
		if(p <= starPercent[0]) {
			return starSpeed[0];
		}
		if(p <= starPercent[1]) {
			return starSpeed[1];
		}
		if(p <= starPercent[2]) {
			return starSpeed[2];
		}
		return starSpeed[3];
	}

	public float GetPercentByTime(float time) {
		float result = 0;
		int index = -1;
		for(int i = 0, cnt = listT.Length; i < cnt; i++) {
			if(time >= listT[i]) {
				index = i;
				time -= listT[i];
			} else {
				break;
			}
		}

		if(index < 0) {
			result = time/listT[0] * starPercent[0];
		} else {
			// The 0.001 nudge makes GetSpeedByPercent return the next segment's speed rather than
			// the speed of the segment ending at this threshold; past the last segment, the last
			// speed keeps applying.
			result = starPercent[index] + time * GetSpeedByPercent(starPercent[index] + 0.001f);
		}

		return result;
	}

    public float GetPerfectDuration()
    {
        float time = 0;
        for (int i = listT.Length-1; i >=0; i--)
        {
            time += listT[i];
        }
        return time;      
    }
}
