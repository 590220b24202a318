namespace CodeStage.AntiCheat.Common
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Helper type to pass byte4 values to some plugin's methods.
	/// </summary>
	/// <seealso cref="ACTkPlugin.SetIV(ACTkByte4)"/>
	/// <seealso cref="ACTkPlugin.SetKey(ACTkByte4)"/>
	[StructLayout(LayoutKind.Sequential)]
	[System.Serializable]
	public struct ACTkByte4
	{
		/// <summary>
		/// Sequential layout keeps b1 to b4 in declared order when marshalled, so reordering the
		/// fields changes the bytes the plugin receives.
		/// </summary>
		public byte b1;
		public byte b2;
		public byte b3;
		public byte b4;
	}
}
