/*
 * Four explicitly numbered NDivert states, where zero means None.
 */
namespace LorbeRel.Service.Security
{
    public enum NDivertStates
	{
		None = 0,
		UsedNewNDivert = 1,
		UsedOldNDivertDriverException = 2,
		UsedOldNDivertFeatureConfig = 3
	}
}
