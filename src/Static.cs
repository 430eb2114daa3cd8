//Carries the chosen track's id from the menu scene to the scene "Main".
public static class Static {
	public static string songName;
}
