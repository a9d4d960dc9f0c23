using UnityEngine;
 
[System.Serializable] public class Cinemation{
	public string name;           // "Part 1"
	public int timeLength;        // 60
	public UnityScript.Lang.Array cinema;		  // array of all the scenes in this cinemation
	public bool view;		
	/// <summary>
	/// Every new cinemation starts 60 long; cinema is left null until assigned.
	/// </summary>
	public Cinemation() {timeLength = 60;}
}

[System.Serializable] public struct CinemaEvent 
{
	public 	bool	view;
	public 	cinemaTypes type;        // fade / cameraMove / unitMove / dialogue
	public  int     start;           // frame time
	public  int     length;          // length of subevent
	public 	string  dialogueText;    // only for dialogue
	public  bool    dialogueAutoSwitch;
	public  Vector2 camStartPos;     // only for camera
	public  Vector2 camEndPos;       // only for camera
	public  float   camStartScale;   // only for camera
	public  float   camEndScale;     // only for camera
	public  int     gptype, gpback;     // only for group variance 
	public  string  unitType;        // only for unit animate 
	public  unitAnimTypes  unitAnimType;   // only for unit animate 
	public  int     unitStartWP;     // only for unit animate 
	public  int     unitEndWP;       // only for unit animate 
	public  int     unitAnimation;   // only for unit animate 
	public  int     unitRotateFrom;  // only for unit animate
	public  int     unitRotateTo;    // only for unit animate
		
	public CinemaEvent (cinemaTypes t ) {
		// Resets every field first, since a struct constructor must assign all fields before it
		// returns; the lines below then override only a few of them.
		this = default(CinemaEvent);
		type = t; start=0; 
		length = 1;
		dialogueText = string.Empty;
		// Only camera moves get a scale of 1; other types keep 0, which is unused for them.
		if (type == cinemaTypes.cameraMove) {camStartScale = 1.0f; camEndScale = 1.0f;}
		// -1 marks no group type or group back set.
		gptype=-1; gpback=-1;
	}
	
	public CinemaEvent (string s ) {
		// Unlike the other constructor, this one leaves gptype and gpback at 0 rather than -1.
		this = default(CinemaEvent);
		type = CinemaTypeFromString(s); start=0; 
		length = 1;
		dialogueText = string.Empty;
		if (type == cinemaTypes.cameraMove) {camStartScale = 1.0f; camEndScale = 1.0f;}
	}
	
	/// <summary>
	/// Unknown strings are logged and fall back to the enum's default member, so a typo silently
	/// yields that type.
	/// </summary>
	public cinemaTypes CinemaTypeFromString(string s) {
		cinemaTypes cineType = default(cinemaTypes);
		switch (s) {
			case "fade":		cineType = cinemaTypes.fade; break;
			case "cameraMove":	cineType = cinemaTypes.cameraMove; break;
			case "unitMove":	cineType = cinemaTypes.unitMove; break;
			case "dialogue":	cineType = cinemaTypes.dialogue; break;
			default:  Debug.Log ("unknown Type"); break;
		}
		return cineType;
	}
	
	/// <summary>
	/// Label for the event; unit moves show their unitType, which may be null, and any other enum
	/// value gives "?".
	/// </summary>
	public string text () {
		string s="?";
		switch (type) {
			case cinemaTypes.cameraMove: 	s = "camera"; break;
			case cinemaTypes.unitMove:   	s = unitType; break;
			case cinemaTypes.dialogue:   	s = "dialogue"; break;
			case cinemaTypes.fade:   	 	s = "fade"; break;			
		}
		return s;		
	}
}
