/*
 * Pairs an id with a protocol value and a translated label, which ToString returns.
 */
namespace ZalviRen.VLP.Models
{
	public class OnMode
	{

		public int Id { get; }

		public int ProtocolValue { get; }

		private string translation;

		public OnMode(int id, int protocolValue, string translation)
		{
			Id = id;
			ProtocolValue = protocolValue;
			this.translation = translation;
		}

		public override string ToString()
		{
			return translation;
		}

	}
}
