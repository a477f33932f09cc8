namespace Melvimex.Messages
{
	using System;

	/// <summary>
	/// The only member fails to compile when called directly.
	/// </summary>
	internal class PropertyUpdates : IPropertyUpdates
	{
		/// <summary>
		/// DO NOT USE! Only here for legacy resons.
		/// </summary>
		[Obsolete("DO NOT USE! Only here for legacy resons.", true)]
		public DisposableAction<bool> StopPropertyUpdating()
		{
			throw new NotImplementedException();
		}
	}
}
