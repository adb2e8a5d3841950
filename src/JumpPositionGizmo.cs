/*
 * Draws editor gizmo icons at the object's position: one picked by jumpType, then a second whose
 * file name is built from number.
 */
using UnityEngine;

public class JumpPositionGizmo : MonoBehaviour 
{
	public int number = 1;
	public GuiCameraScript.JumpType jumpType;

	public void OnDrawGizmos()
	{
		switch(jumpType)
		{
		case GuiCameraScript.JumpType.Normal:
			Gizmos.DrawIcon(transform.position, "UI_Ingame_Drops_Jump.png");
			break;
		case GuiCameraScript.JumpType.Power:
			Gizmos.DrawIcon(transform.position, "UI_Ingame_Drops_Powerjump.png");
			break;
		case GuiCameraScript.JumpType.Dwarf:
			Gizmos.DrawIcon(transform.position, "UI_Ingame_Drops_Shrink.png");
			break;
		case GuiCameraScript.JumpType.Parachute:
			Gizmos.DrawIcon(transform.position, "UI_Ingame_Drops_Paracute.png");
			break;
		}
		// With number 3 the path becomes Numbers/Gizmo_Number_3.png; a jump type not listed in the
		// switch draws only this icon.
		Gizmos.DrawIcon(transform.position, "Numbers/Gizmo_Number_"+number+".png");
	}
}
