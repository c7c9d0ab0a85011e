// Stand-in for the admob plug-in's namespace: the HUD only declares an Admob field.
namespace admob
{
	public class Admob { }
}
