/*
 * Easing curves that map progress x from 0 to 1 onto an eased value, with 0 giving 0 and 1 giving
 * 1.
 */
using UnityEngine;

public static class MathfHelper {
	public static float SineEaseInOut(float x) {
		return Mathf.Sin(x * Mathf.PI - Mathf.PI / 2f) / 2 + 0.5f;
	}
	
	public static float SineEaseOut(float x) {
		return Mathf.Sin(x * Mathf.PI / 2f);
	}
	
	public static float SineEaseIn(float x) {
		return 1 - Mathf.Sin(x * Mathf.PI / 2f + Mathf.PI / 2f);
	}
	
	public static float SquareEaseInOut(float x) {
		// At the midpoint x=0.5 this gives 0.25/(0.25+0.25)=0.5.
		return (x * x) / (x * x + (1.0f - x) * (1.0f - x));
	}
	
	public static float SquareEaseIn(float x) {
		// Uses the first half of the in-out curve, doubled, so x=1 gives 0.5·2=1.
		return SquareEaseInOut(x/2) * 2;
	}
	
	public static float SquareEaseOut(float x) {
		return SquareEaseInOut((x+1f)/2) * 2 - 1;
	}
	
	public static float FourthEaseInOut(float x) {
		return (x * x * x * x) / (x * x * x * x + (1.0f - x) * (1.0f - x) * (1.0f - x) * (1.0f - x));
	}
	
	public static float FourthEaseIn(float x) {
		return FourthEaseInOut(x/2) * 2f;
	}
	
	public static float FourthEaseOut(float x) {
		return FourthEaseInOut((x+1f)/2f) * 2f - 1f;
	}
}
