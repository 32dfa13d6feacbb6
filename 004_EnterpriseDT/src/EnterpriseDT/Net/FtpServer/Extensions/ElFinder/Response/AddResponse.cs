/*
 * Holds the entries an add operation produced, serialized under the JSON key "added"; the list
 * starts empty and has no setter, so callers append to it.
 */
using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO;

namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Response
{
	using System.Collections.Generic;
	using global::System.Runtime.CompilerServices;

	public class AddResponse
	{
		private List<DTOBase> _added;

		[JsonField("added")]
		public List<DTOBase> Added
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._added;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AddResponse()
		{
			this._added = new List<DTOBase>();
		}
	}
}
