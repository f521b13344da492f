/*
 * Three states, implicitly numbered 0, 1 and 2 in declaration order.
 */
namespace Scripts.DataModels
{
	public enum esCybenoTvState
	{
		noCybenoTv,
		loginDTH,
		ordenServicio
	}

}
