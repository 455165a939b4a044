namespace UseFullFunctions.Misc
{
	/// <summary>
	/// An object that turns itself into bytes and back
	/// </summary>
	public interface iLoadSaveAble
	{
		/// <summary>
		/// Returns the bytes of this object
		/// </summary>
		byte[] Save();

		/// <summary>
		/// Sets this object from bytes returned by Save
		/// </summary>
		void Load(byte[] data);
	}
}
