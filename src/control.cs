/*
 * Drives a parts viewer from a host page: at start it records the name of every mesh object, aims
 * a camera target and signals the page, after which the page calls the public methods with boxed
 * values to show or hide parts by name. It keeps two name lists, the explanation order list and
 * the parts shown for the current combo, and re-shows the order list after hides while showMode is
 * 1. OnGUI draws the mode toggle, the screenshot button and a scrolling description box whose text
 * colour and height follow the mouse. A screenshot counter shared by OnGUI, Update and the
 * coroutine hides the GUI for a few passes before capturing and uploading the screen.
 */
using System;
using System.Collections;

[Serializable]

public class control : UnityEngine.MonoBehaviour 
{
	public UnityEngine.Transform cameraTarget ;

	/// <summary>
	/// Twenty slots, but Start fills only index 0; the others stay at the zero vector.
	/// </summary>
	private UnityEngine.Vector3[] partsTarget = new UnityEngine.Vector3[20];

	private string[] partsNamesArr = new string[0];

	private string[] orderListNamesArr = new string[0];

	private string[] lastComboArr = new string[0];

	/// <summary>
	/// Shared loop counter; each loop resets it to 0 before use.
	/// </summary>
	private int i ;

	private int j ;

	private int currentComboId ;

	private string optionDescText = "";

	/// <summary>
	/// 0 draws description text black and 1 draws it white; -1 switches OnGUI to the reduced layout
	/// with only the screenshot button.
	/// </summary>
	private int optionDescColor ;

	public UnityEngine.GUISkin mySkin ;

	public UnityEngine.GUIStyle style ;

	public UnityEngine.Texture2D box1Texture ;

	public UnityEngine.Texture2D box2Texture ;

	private UnityEngine.Vector2 scrollPosition = UnityEngine.Vector2.zero;

	private int maxHeight = 200;

	private int showMode = 1;

	private bool showModeActive = true;

	private float flashBoxVal ;

	/// <summary>
	/// Static, so other scripts can read whether the pointer is resting on the description box.
	/// </summary>
	[NonSerialized]
	public static bool mouseOverGuiBox ;

	private bool mouseOverPlayer ;

	private bool showOrderListAux = true;

	private string appPath ;

	/// <summary>
	/// 0 is idle, 1 is uploading, 2 and above count hidden GUI passes before capture.
	/// </summary>
	private int takingScreenShot ;

	private string screenShotFileName ;

	private static string coerceToString (object value) 
	{
		if (value is string) {
			return (string)value;
		}
		// Non-string values such as numbers go through Boo's runtime conversion.
		return (string)Boo.Lang.Runtime.RuntimeServices.Coerce(value, typeof(string));
	}

	//UnityEngine-MonoBehaviour
	public virtual void Start () 
	{
		var filters = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.MeshFilter)) as UnityEngine.MeshFilter[];
		// Grows the array by one and copies per mesh, so the order of names follows
		// FindObjectsOfType.
		foreach (UnityEngine.MeshFilter filter in filters) {
			var tempArr = partsNamesArr;
			partsNamesArr = new string[UnityScript.Lang.Extensions.get_length(tempArr) + 1];
			i = 0;
			while (i < UnityScript.Lang.Extensions.get_length(tempArr)) {
				partsNamesArr[i] = tempArr[i];
				i++;
			}
			partsNamesArr[UnityScript.Lang.Extensions.get_length(partsNamesArr) - 1] = filter.name;}
		partsTarget[0] = new UnityEngine.Vector3(0, 0.18f, 0);
		setCameraTarget(0);
		// Tells the host page the player is ready to receive calls.
		UnityEngine.Application.ExternalCall("helloUnity", 1);
	}

	public virtual void setCameraTarget (object target) 
	{
		// The boxed value must unbox to an int from 0 to 19 to index partsTarget.
		cameraTarget.transform.position = partsTarget[Boo.Lang.Runtime.RuntimeServices.UnboxInt32(target)];
	}

	public virtual void hidePartByName (object partName) 
	{
		UnityEngine.GameObject.Find(coerceToString(partName)).transform.renderer.enabled = false;
	}

	public virtual void newComboId (object comboId) 
	{
		// A repeated id keeps the current combo list, so further shown parts add to it.
		if (!(Boo.Lang.Runtime.RuntimeServices.EqualityOperator(comboId, currentComboId))) {
			lastComboArr = new string[0];
			currentComboId = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(comboId);
		}
	}

	public virtual void showPartByName (object partName) 
	{
		UnityEngine.GameObject.Find(coerceToString(partName)).transform.renderer.enabled = true;
		// Each shown part is appended without checking for duplicates, so hideLastCombo can later
		// hide exactly these.
		var temp0 = lastComboArr;
		lastComboArr = new string[UnityScript.Lang.Extensions.get_length(temp0) + 1];
		i = 0;
		while (i < UnityScript.Lang.Extensions.get_length(temp0)) {
			lastComboArr[i] = temp0[i];
			i++;
		}
		lastComboArr[UnityScript.Lang.Extensions.get_length(lastComboArr) - 1] = coerceToString(partName);
	}

	public virtual void showAllParts () 
	{
		i = 0;
		while (i < UnityScript.Lang.Extensions.get_length(partsNamesArr)) {
			UnityEngine.GameObject.Find(partsNamesArr[i]).transform.renderer.enabled = true;
			i++;
		}
	}

	public virtual void hideAllParts () 
	{
		i = 0;
		while (i < UnityScript.Lang.Extensions.get_length(partsNamesArr)) {
			UnityEngine.GameObject.Find(partsNamesArr[i]).transform.renderer.enabled = false;
			i++;
		}
	}

	public virtual void addPartToOrderListByName (object partName) 
	{
		var partFound = false;
		i = 0;
		while (i < UnityScript.Lang.Extensions.get_length(orderListNamesArr)) {
			// Skips the append when the name is already present, so each name appears at most
			// once.
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(orderListNamesArr[i], partName)) {
				partFound = true;
				break;
			}
			i++;
		}
		if (!(partFound)) {
			var temp0 = orderListNamesArr;
			orderListNamesArr = new string[UnityScript.Lang.Extensions.get_length(temp0) + 1];
			i = 0;
			while (i < UnityScript.Lang.Extensions.get_length(temp0)) {
				orderListNamesArr[i] = temp0[i];
				i++;
			}
			orderListNamesArr[UnityScript.Lang.Extensions.get_length(orderListNamesArr) - 1] = coerceToString(partName);
		}
	}

	public virtual void cleanUnityOrderList () 
	{
		orderListNamesArr = new string[0];
		showMode = 1;
	}

	public virtual void removePartFromOrderListByName (object partName) 
	{
		var isInList = false;
		i = 0;
		while (i < UnityScript.Lang.Extensions.get_length(orderListNamesArr)) {
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(orderListNamesArr[i], partName)) {
				isInList = true;
				break;
			}
			i++;
		}
		if (isInList) {
			var temp0 = orderListNamesArr;
			// The size is one less because add never stores a name twice; for example
			// ["a","b","c"] minus "b" becomes ["a","c"].
			orderListNamesArr = new string[UnityScript.Lang.Extensions.get_length(temp0) - 1];
			var newSize = 0;
			i = 0;
			while (i < UnityScript.Lang.Extensions.get_length(temp0)) {
				if (!(Boo.Lang.Runtime.RuntimeServices.EqualityOperator(temp0[i], partName))) {
					orderListNamesArr[newSize] = temp0[i];
					newSize++;
				}
				i++;
			}
		}
		// Hides everything, then redraws only the remaining order list when mode 1 is active.
		hideAllParts();
		if (showMode == 1) {
			showOrderList();
		}
	}

	public virtual void showOrderList () 
	{
		i = 0;
		while (i < UnityScript.Lang.Extensions.get_length(orderListNamesArr)) {
			UnityEngine.GameObject.Find(orderListNamesArr[i]).transform.renderer.enabled = true;
			i++;
		}
	}

	public virtual void hideOrderList () 
	{
		i = 0;
		while (i < UnityScript.Lang.Extensions.get_length(orderListNamesArr)) {
			UnityEngine.GameObject.Find(orderListNamesArr[i]).transform.renderer.enabled = false;
			i++;
		}
	}

	public virtual void hideLastCombo () 
	{
		if (UnityScript.Lang.Extensions.get_length(lastComboArr) > 0) {
			i = 0;
			while (i < UnityScript.Lang.Extensions.get_length(lastComboArr)) {
				UnityEngine.GameObject.Find(lastComboArr[i]).transform.renderer.enabled = false;
				i++;
			}
			if (showMode == 1) {
				// Brings back order-list parts that the combo hide may have switched off.
				showOrderList();
			}
		}
	}

	public virtual void showLastCombo () 
	{
		if (UnityScript.Lang.Extensions.get_length(lastComboArr) > 0) {
			i = 0;
			while (i < UnityScript.Lang.Extensions.get_length(lastComboArr)) {
				UnityEngine.GameObject.Find(lastComboArr[i]).transform.renderer.enabled = true;
				i++;
			}
		}
	}

	public virtual void renderNextStep (object stepN) 
	{
		// The step number is not used; this only refreshes the order list in mode 1.
		if (showMode == 1) {
			showOrderList();
		}
	}

	public virtual void setOptionDescText (object text) 
	{
		this.optionDescText = coerceToString(text);
	}

	public virtual void setOptionDescColor (object color) 
	{
		optionDescColor = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(color);
	}

	public virtual void startFlashBox () 
	{
		// Restarting at 0 lets updateFlashBox run its fade-out and fade-in again.
		flashBoxVal = 0;
	}

	public virtual void updateFlashBox () 
	{
		// Runs once per OnGUI call, adding twice deltaTime; with deltaTime 0.1 a call adds 0.2.
		// From 0 to 1 alpha falls from 1 to 0, from 1 to 2 it rises back, and at 2 it holds at 1.
		if (flashBoxVal < 2) {
			if (flashBoxVal < 1) {
				flashBoxVal += 2 * UnityEngine.Time.deltaTime;
				var color = UnityEngine.GUI.color;
				color.a = 1 - flashBoxVal;
				UnityEngine.GUI.color = color;
				if (flashBoxVal >= 1) {
					// At the dark point of the flash the text colour drops back to black.
					optionDescColor = 0;
				}
			} else {
				flashBoxVal += 2 * UnityEngine.Time.deltaTime;
				if (flashBoxVal >= 2) {
					var color = UnityEngine.GUI.color;
					color.a = 1;
					UnityEngine.GUI.color = color;
				} else {
					var color = UnityEngine.GUI.color;
					color.a = flashBoxVal - 1;
					UnityEngine.GUI.color = color;
				}
			}
		}
	}

	//UnityEngine-MonoBehaviour
	public virtual void OnGUI () 
	{
		// While the counter is above 1, no GUI is drawn and each pass increments it, so the
		// captured frame has no buttons.
		if (takingScreenShot > 1) {
			takingScreenShot += 1;
		} else if (optionDescColor == -1) {
			showMode = 1;
			// The flag makes the order list show only once per entry into this mode; the other
			// branch re-arms it.
			if (showOrderListAux) {
				showOrderList();
				showOrderListAux = false;
			}
			if (takingScreenShot == 0) {
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(10, 420, 115, 20), "Take ScreenShot")) {
					takingScreenShot = 2;
				}
			} else {
				UnityEngine.GUI.contentColor = new UnityEngine.Color(0, 0, 0);
				UnityEngine.GUI.Label(new UnityEngine.Rect(10, 420, 125, 20), "Saving ScreenShot ...");
			}
		} else {
			showOrderListAux = true;
			if (showModeActive) {
				// The label index follows showMode, so mode 0 offers "Show" and mode 1 offers
				// "Hide".
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(10, 420, 160, 20), showModeButtonText[showMode])) {
					if (showMode == 0) {
						showMode = 1;
						showOrderList();
					} else {
						showMode = 0;
						hideOrderList();
					}
				}
			}
			if (takingScreenShot == 0) {
				if (UnityEngine.GUI.Button(new UnityEngine.Rect(180, 420, 115, 20), "Take ScreenShot")) {
					takingScreenShot = 2;
				}
			} else {
				UnityEngine.GUI.contentColor = new UnityEngine.Color(0, 0, 0);
				UnityEngine.GUI.Label(new UnityEngine.Rect(180, 420, 125, 20), "Saving ScreenShot ...");
			}
			if (optionDescText.Length > 0) {
				var content = new UnityEngine.GUIContent(optionDescText);
				UnityEngine.GUI.contentColor = new UnityEngine.Color(optionDescColor, optionDescColor, optionDescColor);
				// Measures at width 560; if taller than maxHeight, the box is clamped and the text
				// width narrowed to 545. For a height of 120 with maxHeight 80, the box becomes 80
				// and totalHeight is measured again at 545.
				var boxHeight = mySkin.box.CalcHeight(content, 560);
				var descWidth = 560;
				if (boxHeight > maxHeight) {
					boxHeight = maxHeight;
					descWidth = 545;
				}
				var totalHeight = mySkin.box.CalcHeight(content, descWidth);
				updateFlashBox();
				var insidePlayer = false;
				// Input.mousePosition is screen-based with the origin at the bottom-left; this
				// tests the 600 by 450 area.
				if (UnityEngine.Input.mousePosition.x > 0) {
					if (UnityEngine.Input.mousePosition.x < 600) {
						if (UnityEngine.Input.mousePosition.y > 0) {
							if (UnityEngine.Input.mousePosition.y < 450) {
								mouseOverPlayer = true;
								insidePlayer = true;
							}
						}
					}
				}
				// Leaving that area with the button released clears the highlight state.
				if (mouseOverPlayer && !insidePlayer) {
					if (!(UnityEngine.Input.GetMouseButton(0))) {
						optionDescColor = 0;
						mouseOverGuiBox = false;
						mouseOverPlayer = false;
					}
				}
				if (mouseOverPlayer) {
					var e = UnityEngine.Event.current;
					// Event.current.mousePosition uses GUI coordinates with the origin at the
					// top-left, matching the box rectangle.
					if (new UnityEngine.Rect(10, 10, 580, boxHeight).Contains(e.mousePosition)) {
						// Holding the left button keeps the current state, so dragging the scroll
						// bar does not switch the box.
						if (!(UnityEngine.Input.GetMouseButton(0))) {
							optionDescColor = 1;
							mouseOverGuiBox = true;
						}
					} else {
						if (!(UnityEngine.Input.GetMouseButton(0))) {
							optionDescColor = 0;
							mouseOverGuiBox = false;
						}
					}
				}
				// maxHeight set here takes effect on the next GUI pass, since this pass already
				// clamped boxHeight.
				if (optionDescColor == 1) {
					maxHeight = 350;
					mySkin.box.normal.background = box2Texture;
				} else {
					maxHeight = 80;
					mySkin.box.normal.background = box1Texture;
				}
				UnityEngine.GUI.Label(new UnityEngine.Rect(10, 10, 580, boxHeight), "", mySkin.box);
				mySkin.scrollView = style;
				// The inner rectangle has zero width and the measured text height, so only
				// vertical scrolling is offered.
				scrollPosition = UnityEngine.GUI.BeginScrollView(new UnityEngine.Rect(10, 10, 580, boxHeight), scrollPosition, new UnityEngine.Rect(0, 0, 0, totalHeight));
				UnityEngine.GUI.Label(new UnityEngine.Rect(10, 10, descWidth, totalHeight), optionDescText, mySkin.label);
				UnityEngine.GUI.EndScrollView();
			}
		}
	}

	//UnityEngine-MonoBehaviour
	public virtual void Update () 
	{
		// These keys are polled with GetKey, so while held they hide or show all parts every
		// frame.
		if (UnityEngine.Input.GetKey("w")) {
			hideAllParts();
		}
		if (UnityEngine.Input.GetKey("s")) {
			showAllParts();
		}
		if (UnityEngine.Input.GetKeyDown("x")) {
			takingScreenShot = 2;
		}
		// Starts a coroutine every frame once above 3; the coroutine exits at once unless the
		// counter is above 5.
		if (takingScreenShot > 3) {
			StartCoroutine(takeScreenShot());
		}
	}

	public virtual void setAppPath (object thePath) 
	{
		// Must be set before a screenshot, since it prefixes the upload address.
		appPath = coerceToString(thePath);
	}

	public virtual System.Collections.IEnumerator takeScreenShot () 
	{
		UnityEngine.WWW w = null;
		if (takingScreenShot > 5) {
			// Waiting for the end of the frame lets ReadPixels read the finished frame.
			yield return new UnityEngine.WaitForEndOfFrame();
			var width = UnityEngine.Screen.width;
			var height = UnityEngine.Screen.height;
			var tex = new UnityEngine.Texture2D(width, height, UnityEngine.TextureFormat.RGB24, false);
			tex.ReadPixels(new UnityEngine.Rect(0, 0, width, height), 0, 0);
			tex.Apply();
			var bytes = tex.EncodeToPNG();
			UnityEngine.Object.Destroy(tex);
			var form = new UnityEngine.WWWForm();
			// The timestamp format gives names such as day-month-year_hour-minute-second, sent
			// with the PNG in the form.
			screenShotFileName = System.DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss");
			form.AddField("fileName", screenShotFileName);
			form.AddBinaryData("fileUpload", bytes);
			w = new UnityEngine.WWW(Boo.Lang.Runtime.RuntimeServices.op_Addition(appPath, "WWWScreenShot.php?"), form);
			// Setting the counter to 1 stops OnGUI's counting and further starts from Update, and
			// shows the saving label.
			takingScreenShot = 1;
		}
		if (w == null) {
			yield break;
		}
		yield return w;
		// Either answer resets the counter to 0, bringing the screenshot buttons back.
		if (w.error != null) {
			// The host page receives either the word error or the uploaded file name.
			UnityEngine.Application.ExternalCall("newScreenShot", "error");
		} else {
			UnityEngine.Application.ExternalCall("newScreenShot", screenShotFileName);
		}
		takingScreenShot = 0;
	}

	public virtual void Main () 
	{
	}

	private string[] showModeButtonText = new string[] { "Show explanation order", "Hide explanation order" }; 
}
