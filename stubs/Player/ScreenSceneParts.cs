// The start (not the game): what the scene files of the screens opened on top (the limit
// expansion, the tips) hold that the scene builder cannot tell from the controllers' fields – the
// expansion's labels inside the view that shows them, and the tips page prefab's TipsContent with
// its two buttons wired to its tap.
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class ScreenSceneParts
	{
		/// <summary>Adds the parts of scene <paramref name="name"/> under its root, before the controller wakes.</summary>
		public static void Add(string name, GameObject root)
		{
			switch (name)
			{
				case "ShopExpandLimit": ShopExpandLimit(root.GetComponent<global::ShopExpandLimit>()); break;
				case "Tips": Tips(root.GetComponent<global::Tips>()); break;
			}
		}

		static void ShopExpandLimit(global::ShopExpandLimit expand)
		{
			Under(expand, "selectView", "targetGrid");
			Under(expand, "confirmView", "confirmDesc", "beforeStone", "afterStone");
			Under(expand, "resultView", "resultDesc", "beforeLimit", "afterLimit");
		}

		/// <summary>The fields' objects go inside the view's object.</summary>
		static void Under(Component controller, string view, params string[] fields)
		{
			var parent = ((GameObject)Get(controller, view)).transform;
			foreach (var field in fields) ((Component)Get(controller, field)).transform.SetParent(parent, false);
		}

		static void Tips(global::Tips tips)
		{
			var content = ((GameObject)Get(tips, "contentPrefab")).AddComponent<TipsContent>();
			foreach (var button in new[] { "button", "bigButton" })
				((Commons.LongTap)Get(content, button)).onTap.Add(new EventDelegate(content, "OnTapButton"));
		}
	}
}
