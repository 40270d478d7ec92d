// Replacement for NGUI's UIGrid (global namespace): on the Update after repositionNow is set, lays out its
// active children in child order as one column, each cellHeight below the one before (x = 0, z kept).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow)
			return;
		repositionNow = false;

		int row = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;
			child.localPosition = new Vector3(0f, 0f - cellHeight * row, child.localPosition.z);
			row++;
		}
	}
}
