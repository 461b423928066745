using System;
using ZalviRen.VLP.Exceptions;
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Models
{
	static class ErrorMessage
	{

		public static Error CreateMessage(Exception e)
		{
			// This is checked first, so it wins if the exception is also an JalrotraException.
			if (e is DatabaseWriteException)
			{
				return new Error(Localization.Error, Localization.ErrorDatabaseWriteException);
			}
			else if (e is JalrotraException)
			{
				JalrotraException ae = e as JalrotraException;
				// Both texts are looked up from the exception's keys in the current culture.
				return new Error(StringResources.Get(ae.TitleLocalizationKey), StringResources.Get(ae.LocalizationKey));
			}
			else
			{
				return new Error(Localization.Error, Localization.GenericError);
			}
		}

	}
}
