/*
 * Lays out the child jump buttons in a row according to how many still have jumps left, and fades
 * them in one after another. Start collects and sorts the children, optionally raising every
 * layout position by iPadPosY. ArrangeButtons must run before InitJumpButtons or GetNextButton,
 * since only it creates activeJumpButtons. InitJumpButtons either finishes every button at once or
 * starts a staggered fade-in that FixedUpdate advances. Each button takes nine physics steps
 * before the next one starts. ResetButtons cancels the sequence and resets all children.
 */
using UnityEngine;
using System.Collections.Generic;

public class JumpButtonArrangeScript : MonoBehaviour
{
	#region members
	/// <summary>
	/// Layout slots named by button count and position; the Vector3 literals convert to Vector2,
	/// and only x and y are used.
	/// </summary>
	private Vector2 pos_1 = new Vector3(0.0f, 0.86f);
	
	private Vector2 pos_2_1 = new Vector3(-0.025f, 0.86f);
	private Vector2 pos_2_2 = new Vector3(0.27f, 0.86f);
	
	private Vector2 pos_3_2 = new Vector3(-0.30f, 0.86f);
	private Vector2 pos_3_3 = new Vector3(0.30f, 0.86f);
	
	private Vector2 pos_4_3 = new Vector3(-0.32f, 0.86f);
	private Vector2 pos_4_4 = new Vector3(0.57f, 0.86f);
	
	public const float INIT_Y_OFFSET = 0.2f;
	public const float INIT_SCALE_BUTTON = 2.4f;
	public const float INIT_SCALE_DOWN_BUTTON = 1.2f;	
	private const int FRAMES_INIT_BUTTON = 9;
	/// <summary>
	/// -1 means no staggered fade-in is running; the value is the index of the button currently
	/// fading in.
	/// </summary>
	private int currentInitJumpButton = -1;
	
	public float iPadPosY;
	private List<JumpButtonScript> jumpButtons;
	private List<JumpButtonScript> activeJumpButtons;
	private int frameCounterInitButton;
	#endregion
	
	#region methods
	private void Start()
	{
		jumpButtons = new List<JumpButtonScript>(GetComponentsInChildren<JumpButtonScript>());
		jumpButtons.Sort(CompareJumpButtons);
		// Non-positive values keep the default height of 0.86.
		if(iPadPosY > 0.0f)
		{
			pos_1 = new Vector3(pos_1.x, pos_1.y+iPadPosY);
			pos_2_1 = new Vector3(pos_2_1.x, pos_2_1.y+iPadPosY);
			pos_2_2 = new Vector3(pos_2_2.x, pos_2_2.y+iPadPosY);
			pos_3_2 = new Vector3(pos_3_2.x, pos_3_2.y+iPadPosY);
			pos_3_3 = new Vector3(pos_3_3.x, pos_3_3.y+iPadPosY);
			pos_4_3 = new Vector3(pos_4_3.x, pos_4_3.y+iPadPosY);
			pos_4_4 = new Vector3(pos_4_4.x, pos_4_4.y+iPadPosY);
		}
	}
	
	private void FixedUpdate()
	{
		// The counter test also keeps activeJumpButtons from being read before any fade-in has
		// started.
		if(frameCounterInitButton > 0 && currentInitJumpButton >= 0 &&
			currentInitJumpButton < activeJumpButtons.Count)
		{
			--frameCounterInitButton;
			activeJumpButtons[currentInitJumpButton].
				FadeIn(1.0f/FRAMES_INIT_BUTTON, 1.0f/7.5f, 1.0f/45.0f);
			
			if(frameCounterInitButton == 0)
			{
				activeJumpButtons[currentInitJumpButton].FinishInitButton();
				++currentInitJumpButton;
				
				// After the last button finishes, the counter is zeroed, which stops the sequence
				// with the index left at Count.
				if(currentInitJumpButton < activeJumpButtons.Count)
					frameCounterInitButton = FRAMES_INIT_BUTTON;
				else
					frameCounterInitButton = 0;
			}
		}
	}
	
	public void InitJumpButtons(bool fast)
	{
		if(fast)
		{	
			// Zeroing the counter halts any staggered fade-in that is still under way.
			frameCounterInitButton = 0;
			foreach(JumpButtonScript jb in activeJumpButtons)
			{
				jb.FinishInitButton();
			}
		}
		else
		{
			foreach(JumpButtonScript jb in activeJumpButtons)
			{
				jb.SetInitPosition();
			}
			
			currentInitJumpButton = 0;
			frameCounterInitButton = FRAMES_INIT_BUTTON;
		}
	}
	
	public void ResetButtons()
	{
		currentInitJumpButton = -1;
		frameCounterInitButton = 0;
		foreach(JumpButtonScript jb in jumpButtons)
		{
			jb.ResetButton();
		}
	}
	   
	public void ArrangeButtons()
	{
		activeJumpButtons = new List<JumpButtonScript>();
		foreach(JumpButtonScript jb in jumpButtons)
		{
			if(!jb.IsRemoved() && (jb.GetRemainingNumberOfJumps() > 0))
			{
				activeJumpButtons.Add(jb);
			}
		}
		
		activeJumpButtons.Sort(CompareJumpButtons);
		
		// Three buttons reuse the centre slot for the middle one, and four reuse the two-button
		// slots for the inner pair; zero or more than four buttons keep their current positions.
		switch(activeJumpButtons.Count)
		{
		case 1:
			activeJumpButtons[0].SetPosition(pos_1.x, pos_1.y);
			break;
		case 2:
			activeJumpButtons[0].SetPosition(pos_2_1.x, pos_2_1.y);
			activeJumpButtons[1].SetPosition(pos_2_2.x, pos_2_2.y);
			break;
		case 3:
			activeJumpButtons[0].SetPosition(pos_3_2.x, pos_3_2.y);
			activeJumpButtons[1].SetPosition(pos_1.x, pos_1.y);
			activeJumpButtons[2].SetPosition(pos_3_3.x, pos_3_3.y);
			break;
		case 4:
			activeJumpButtons[0].SetPosition(pos_4_3.x, pos_4_3.y);
			activeJumpButtons[1].SetPosition(pos_2_1.x, pos_2_1.y);
			activeJumpButtons[2].SetPosition(pos_2_2.x, pos_2_2.y);
			activeJumpButtons[3].SetPosition(pos_4_4.x, pos_4_4.y);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Sorts Dwarf last, with Parachute, Power and Auto before it in that order, and every other
	/// type first as equals; e.g. Auto, Dwarf and another type sort as the other type, Auto, Dwarf.
	/// </summary>
	public static int CompareJumpButtons(JumpButtonScript a, JumpButtonScript b)
	{		
		if(a.GetJumpType() == GuiCameraScript.JumpType.Dwarf)
			return 1;
		else if(b.GetJumpType() == GuiCameraScript.JumpType.Dwarf)
			return -1;
		
		if(a.GetJumpType() == GuiCameraScript.JumpType.Parachute)
			return 1;
		else if(b.GetJumpType() == GuiCameraScript.JumpType.Parachute)
			return -1;
		
		if(a.GetJumpType() == GuiCameraScript.JumpType.Power)
			return 1;
		else if(b.GetJumpType() == GuiCameraScript.JumpType.Power)
			return -1;
		
		if(a.GetJumpType() == GuiCameraScript.JumpType.Auto)
			return 1;
		else if(b.GetJumpType() == GuiCameraScript.JumpType.Auto)
			return -1;
				
		return 0;
	}
	
	public JumpButtonScript GetNextButton()
	{
		// Filters again because buttons may have run out of jumps or been removed since
		// ArrangeButtons; returns the first in sort order, or null when none remain.
		List<JumpButtonScript> availableButtons = new List<JumpButtonScript>();
		foreach(JumpButtonScript jb in activeJumpButtons)
		{
			if(!jb.IsRemoved() && (jb.GetRemainingNumberOfJumps() > 0))
			{
				availableButtons.Add(jb);
			}
		}
		
		availableButtons.Sort(CompareJumpButtons);
		
		if(availableButtons.Count > 0)
			return availableButtons[0];
		return null;
	}
	#endregion
}
