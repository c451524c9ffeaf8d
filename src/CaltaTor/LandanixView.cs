namespace CaltaTor
{
	/// <summary>
	/// Message carrying a property change; CMD is the command name the message is sent under, and
	/// sLandanixProperty holds the changed property.
	/// </summary>
	public class PropertyChangeEvent {
		public const string	CMD = "PropertyChangeEvent";	// CMD == CommandName
		public string	sLandanixProperty;
	}

	public class AlarmeIxmerix:LandanixView
	{

		public const string ClassName="AlarmeIxmerix1";
						    		
		public string GetClassName(){return ClassName;}

		public AlarmeIxmerix()
		{}

		/// <summary>
		/// Four property keys for the alarm priority range and the selected priority range, shared
		/// by all instances.
		/// </summary>
		public static string[] keys = new string[] {"AlPriorFrom", "AlPriorTo", "AlSelPriorFrom", "AlSelPriorTo"};
		
	}
	public class ViewJustPreset:LandanixView
	{

		public const string ClassName="JustActivatePreset";
						    		
		public string GetClassName(){return ClassName;}

		public ViewJustPreset()
		{}
	}
}
