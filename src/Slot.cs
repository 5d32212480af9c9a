/*
 * A drop target that takes the dragged tile only while it has no child; item returns the first
 * child or null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Slot : MonoBehaviour,IDropHandler, IEventSystemHandler {
	
	Game game;

	public void Start()
	{
		game = GameObject.FindGameObjectWithTag("Game").GetComponent<Game>();
	}
	public GameObject item
	{
		get
		{
			if(transform.childCount > 0)
			{
				return transform.GetChild (0).gameObject;
			}         
			return null;
		}
	}

	public void OnDrop (PointerEventData eventData)
	{

		if(!item && DragHandeler.itemBeingDragged)
		{
			// DragHandeler.OnEndDrag then decides whether the move stands.
			DragHandeler.itemBeingDragged.transform.SetParent (transform);


		}
	}
}
