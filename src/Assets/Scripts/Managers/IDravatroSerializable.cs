using System.IO;

namespace DravatroSerialization
{
	// A type that writes itself to the save game and reads itself back.
	// ReadBinary returns the read object: a struct reads into a boxed copy, so callers keep the returned value.
	public interface IDravatroSerializable
	{
		IDravatroSerializable ReadBinary(BinaryReader i_Input);
		void WriteBinary(BinaryWriter i_Output);
	}
}
