/*
 * Eight sync modes: XYZ first, then pairs, single letters, then NONE.
 */
namespace Smooth
{
	public enum SyncMode {XYZ,XY,XZ,YZ,X,Y,Z,NONE };
}
