// Stand-in for DOTween: the code only imports the DG.Tweening namespace and calls none of it.
namespace DG.Tweening
{
	public static class DOTween { }
}
