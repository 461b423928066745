/*
 * A list of profiles that also carries a fixed index and name for the group.
 */
using System;
using System.Collections.Generic;

namespace ZalviRen.VLP.Models
{
	class ProfileListGroup: List<Profile>
	{
		public int Index { get; }
		public string Name { get; }

		public ProfileListGroup(int index, string name)
		{
			Index = index;
			Name = name;
		}
	}
}
