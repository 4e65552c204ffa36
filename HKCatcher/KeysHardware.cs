/*
 * Values are explicit, not sequential: Hardware1–9 are 193–201, and Hardware10–12 are 91, 92 and
 * 117.
 */
namespace HKCatcher
	{
	public enum KeysHardware
		{
		Hardware1 = 193,
		Hardware2 = 194,
		Hardware3 = 195,
		Hardware4 = 196,
		Hardware5 = 197,
		Hardware6 = 198,
		Hardware7 = 199,
		Hardware8 = 200,
		Hardware9 = 201,
		Hardware10 = 91,
		Hardware11 = 92,
		Hardware12 = 117
		}
	} //namespace
