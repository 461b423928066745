/*
 * Holds a title and a description for an error, both read-only after construction.
 */
namespace ZalviRen.VLP.Models
{
	class Error
	{

		public string Title { get; }

		public string Description { get; }

		public Error(string title, string description)
		{
			Title = title;
			Description = description;
		}

	}
}
