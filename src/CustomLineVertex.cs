/*
 * Holds one line vertex's position, color and width.
 */
using UnityEngine;

public class CustomLineVertex {
			
	public Vector3 position = Vector3.zero; 
	public Color color = Color.white;
	public float width = 1;

}
