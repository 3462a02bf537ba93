/*
 * Describes a formation with its type and research and quest requirements. It has two
 * sub-formations, each made of slots at x,y positions and links that join pairs of slot ids.
 */
using System.Collections.Generic;

public class FormationInfo
{
	public int formationid;
	public string formationname;
	public string type;
	public int required_research;
	public int required_quest;
	
	/// <summary>
	/// These four lists have no initializer and stay null until assigned.
	/// </summary>
	public List<Slot> subFormation1Slots;
	public List<Slot> subFormation2Slots;
	
	public List<SlotLink> subFormation1SlotLinks;
	public List<SlotLink> subFormation2SlotLinks;

	public FormationInfo()
	{
	}
	
	public class Slot
	{
		public int slotid;
		public int x;
		public int y;
		
		public Slot()
		{
		}
	}
	
	public class SlotLink
	{
		public int slot1;
		public int slot2;
		
		public SlotLink()
		{
		}
	}
}
