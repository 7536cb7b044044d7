using UnityEngine;

/// <summary>Small helpers the scene builders share: blank placeholder art and clips, UI objects, buttons.</summary>
static class Kit
{
	public static Texture2D Tex(string name)
	{
		Texture2D tex = new Texture2D(4, 4);
		tex.name = name;
		return tex;
	}

	public static Texture2D[] Textures(string prefix, int count)
	{
		Texture2D[] list = new Texture2D[count];
		for (int i = 0; i < count; ++i) list[i] = Tex(prefix + i);
		return list;
	}

	public static AudioClip Clip(string name, float length = 1f) { return new AudioClip(name, length); }

	public static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>A GUITexture placed with CUIPosition (x, y, depth z) and sized with CUIScale in the 800x480 layout.</summary>
	public static GameObject Ui(string name, GameObject parent, float x, float y, float z, float w, float h, Texture2D tex = null)
	{
		GameObject go = Obj(name, parent);
		// Placed as a saved scene holds it, so it can be hit before CUIPosition/CUIScale first run.
		go.transform.position = new Vector3(x / 800f, 1f - y / 480f, z);
		go.transform.localScale = new Vector3(w / 800f, h / 480f, 1f);
		go.AddComponent<GUITexture>().texture = tex ?? Tex(name);
		go.AddComponent<CUIPosition>().m_v3Position = new Vector3(x, y, z);
		go.AddComponent<CUIScale>().m_v3Scale = new Vector3(w, h, 1f);
		return go;
	}

	public static CUIBase Button(string name, GameObject parent, float x, float y, float z, float w, float h,
		GameObject target, string message, string clicked = "", string cancel = "")
	{
		CUIBase button = Ui(name, parent, x, y, z, w, h).AddComponent<CUIBase>();
		button.m_szMessageTarget = target;
		button.m_szMessage = message;
		button.m_szMessageClicked = clicked;
		button.m_szMessageCancle = cancel;
		return button;
	}

	public static GUIText Text(string name, GameObject parent, string text = "")
	{
		GUIText label = Obj(name, parent).AddComponent<GUIText>();
		label.text = text;
		return label;
	}

	/// <summary>The camera, the InputManager (no stick, no game manager) and the UISet root of a menu scene.</summary>
	public static GameObject MenuScene()
	{
		Obj("Main Camera").AddComponent<Camera>();
		Obj("InputManager").AddComponent<CInputManager>();
		return Obj("UISet");
	}

	/// <summary>Deactivates a subtree that starts hidden.</summary>
	public static GameObject Hidden(GameObject go)
	{
		go.SetActiveRecursively(false);
		return go;
	}
}
