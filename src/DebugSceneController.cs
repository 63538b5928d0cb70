/*
 * A rendering stress-test scene with three spawners. Each one empties both containers and then
 * creates 1000 objects at random positions and scales: UI images on the canvas, SpriteRenderers
 * under the 3D root, or copies of a mesh prefab. Every frame, Update drifts each child of both
 * containers at its own speed. Escape navigates home.
 */
using UnityEngine;
using System.Linq;

public class DebugSceneController : MonoBehaviour 
{
	public GameObject Main3D;
	public GameObject MainCanvas;
	public GameObject TestObject3D;
	public GameObject TestObjectUI;

	private Vector3[] directions = new Vector3[] { Vector3.up, Vector3.down, Vector3.right, Vector3.left };

	void Update()
	{
		int counter = 0;
		foreach(Transform t in Main3D.transform)
		{
			// The child's index picks the direction in the order up, down, right, left, and sets
			// the speed to (index mod 17)/30 units per second. For example, child 5 moves down at
			// about 0.167, and children 0 and 17 stay still.
			t.localPosition += directions[counter % directions.Length] * Time.deltaTime * (counter % 17 / 30f);
			counter++;
		}

		counter = 0;
		foreach(Transform t in MainCanvas.transform)
		{
			// The same drift is scaled by 100 to suit the canvas range of ±800 by ±450 used when
			// spawning, compared with ±5 by ±3 in 3D.
			t.localPosition += directions[counter % directions.Length] * Time.deltaTime * (counter % 17 / 30f) * 100f;
			counter++;
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GoBack();
		}
	}

	public void GoBack()
	{
		Managers.Screen.NavigateTo(TScreen.Home);
	}

	public void Cleanup()
	{
		foreach(Transform t in Main3D.transform)
		{
			// Destroy takes effect at the end of the frame, so children can be removed while
			// iterating, and the old objects briefly coexist with new ones spawned in the same
			// call.
			Destroy(t.gameObject);
		}

		foreach(Transform t in MainCanvas.transform)
		{
			Destroy(t.gameObject);
		}
	}

	public void TestCanvas()
	{
		Cleanup();

		GameObject go;
		// Only the first sprite in the sheet is used for all copies.
		Sprite s = Resources.LoadAll<Sprite>("Sprites/StarCards1").First();
		Material mat = Resources.Load<Material>("Materials/UI-Default");
		Color c = new Color(1, 1, 1, 0.5f);

		for(int i = 0; i < 1000; i++)
		{
			go = new GameObject();
			go.AddComponent<CanvasRenderer>();

			go.AddComponent<UnityEngine.UI.Image>().sprite = s;

			go.transform.SetParent(MainCanvas.transform, false);
			go.transform.localPosition = new Vector3(Random.Range(-800f, 800f), Random.Range(-450f, 450f), 0);
			go.transform.localScale = Random.Range(0.2f, 2f) * Vector3.one;
			// The Image size is set explicitly because a new RectTransform starts at its default
			// size.
			go.GetComponent<RectTransform>().sizeDelta = new Vector2(220, 332);
		}
	}

	public void TestSprite()
	{
		Cleanup();

		GameObject go;
		Color c = new Color(1, 1, 1, 0.5f);
		Sprite s = Resources.LoadAll<Sprite>("Sprites/StarCards1").First();

		for(int i = 0; i < 1000; i++)
		{
			go = new GameObject();
			go.AddComponent<SpriteRenderer>().sprite = s;

			go.transform.SetParent(Main3D.transform, false);
			go.transform.localPosition = new Vector3(Random.Range(-5f, 5f), Random.Range(-3f, 3f), Random.Range(-1f, 1f));
			go.transform.localScale = Random.Range(0.2f, 2f) * Vector3.one;
		}
	}

	public void Test3D()
	{
		Cleanup();

		GameObject s = Resources.Load<GameObject>("Meshes/card-demo");

		for(int i = 0; i < 1000; i++)
		{
			GameObject test = Object.Instantiate<GameObject>(s);
			test.transform.SetParent(Main3D.transform, false);
			test.transform.localPosition = new Vector3(Random.Range(-5f, 5f), Random.Range(-3f, 3f), Random.Range(-1f, 1f));
			// Multiplies the prefab's own scale rather than replacing it.
			test.transform.localScale *= Random.Range(0.1f, 1);
		}
	}
}
