/*
 * Sets up the persistent app objects once per run when a scene starts. Awake always calls
 * FApp.Init; the first instance then clears FApp.NeedsBootstrap and runs the Bootstrap coroutine,
 * while later instances just remove themselves. The coroutine finds or creates the HUD, runs
 * FApp.Init2, and creates the pool, floor data, world, sky and camera only where missing, then
 * picks the starting screens.
 */
using UnityEngine;
using System.Collections;

public class FBootstrap : MonoBehaviour
{
	public bool GenerateRooms = true;
	public bool GenerateWorld = true;
	public bool GotoMainMenu = false;	// Go direct to main menu
	public bool GotoHUD = false;		// Go direct to HUD
	public float DeathFloor = -6;		// Floor will be about this many units below the heroes
	public string Sky = "BackgroundNightSky";
	public string FloorDescription;
	public string ForceHero;

	void Awake()
	{
		FApp.Init();

		if (FApp.NeedsBootstrap)
		{
			FApp.NeedsBootstrap = false;
			StartCoroutine(Bootstrap());
		}
		else
		{
			DestroyObject(this);
		}
	}

	private IEnumerator Bootstrap()
	{
		if (FApp.HUD == null)
		{
			GameObject hudObject = GameObject.Find("HUD");
			if (hudObject == null)
			{
				hudObject = Instantiate(Resources.Load("Prefabs/HUD")) as GameObject;
			}
			if (hudObject != null)
			{
				hudObject.name = "HUD";
				FApp.HUD = hudObject.GetComponent<FHUD>();
				// The HUD survives scene loads, and a frame passes before FApp.Init2 runs.
				DontDestroyOnLoad(hudObject);
				yield return null;
			}
		}

		yield return StartCoroutine(FApp.Init2());

		if (FApp.ObjectManager == null)
		{
			GameObject objPool = Instantiate(Resources.Load("Prefabs/Pool")) as GameObject;
			if (objPool != null)
			{
				objPool.name = ".Pool";
			}
		}

		// The floor XML is read before rooms load and PostLoadRooms runs after them; the log
		// reports the room load time in milliseconds.
		if (FApp.FloorDescriptionManager == null)
		{
			FApp.FloorDescriptionManager = new FFloorDescriptionManager();
			FApp.FloorDescriptionManager.LoadFromXmlFile("Floors");
			float floorStartTime = Time.realtimeSinceStartup;
			yield return StartCoroutine(FApp.FloorDescriptionManager.LoadRooms());
			yield return null;
			float loadTime = Time.realtimeSinceStartup-floorStartTime;
			Debug.Log("Room load time: "+(loadTime*1000.0f)+" ms");
			FApp.FloorDescriptionManager.PostLoadRooms();
		}

		if (GenerateWorld && FApp.World == null)
		{
			GameObject world = Instantiate(Resources.Load("Prefabs/World")) as GameObject;
			if (world != null)
			{
				world.name = "World";
				FWorld w = world.GetComponent<FWorld>();
				if (w != null)
				{
					w.TestGenerateLevel = GenerateRooms;
					w.DeathFloor = DeathFloor;
				}
				if (ForceHero != null && ForceHero.Length > 0)
				{
					w.ForceHero = ForceHero;
				}
				if (FUtil.StringValid(FloorDescription))
				{
					w.FloorDescription = FloorDescription;
				}
				else
				{
					w.FloorDescription = "DefaultLevel";
				}
			}
		}

		bool hasSky = false;
		if (Sky != null && Sky.Length > 0)
		{
			Application.LoadLevelAdditive(Sky);
			hasSky = true;
		}

		if (Camera.main == null)
		{
			Instantiate(Resources.Load("Prefabs/Main Camera"));
			if (Camera.main != null)
			{
				Camera.main.name = ".Main Camera";
			}
		}

		// With a sky scene loaded, the camera clears only the depth buffer, keeping colour already
		// drawn.
		if (hasSky)
		{
			Camera.main.clearFlags = CameraClearFlags.Depth;
		}

		FFloorDefinition fd = GetComponent<FFloorDefinition>();
		if (fd != null)
		{
			fd.ApplyToWorld();
		}

		// No yield follows, so the screen setup and self-removal below still run after the object
		// is deactivated. GotoMainMenu wins over GotoHUD, and GotoHUD stacks the game screen on
		// the main menu.
		gameObject.SetActive(false);
		if (GotoMainMenu) {
			FApp.HUD.TurnOffAllScreens ();
			FApp.HUD.AddScreen(FApp.HUD.MainMenu, false, true);
		} else if (GotoHUD) {
			FApp.HUD.TurnOffAllScreens ();
			FApp.HUD.AddScreen(FApp.HUD.MainMenu, false, true);
			FApp.HUD.AddScreen(FApp.HUD.GameScreen, false, true);
		}
		DestroyObject(this);
	}
}
