/*
 * Pairs a User with its list of FieldContainer entries; the constructor starts both as empty
 * objects rather than null.
 */
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;

namespace JalneTro.Core.Repository
{
	public class UserContainer
	{
		public User User
		{
			get;
			set;
		}

		public List<FieldContainer> Fields
		{
			get;
			set;
		}

		public UserContainer()
		{
			this.User = new User();
			this.Fields = new List<FieldContainer>();
		}

		/// <summary>
		/// User and each field container are replaced with their Clone results instead of being
		/// shared with the original.
		/// </summary>
		public UserContainer Clone()
		{
			UserContainer clone = (UserContainer)this.MemberwiseClone();
			clone.User = this.User.Clone();
			clone.Fields = (from x in this.Fields
			select x.Clone()).ToList();
			return clone;
		}
	}
}
