public class MapInfo
{
	public int mapid;
	public string mapname;
	public int minx;
	public int miny;
	public int maxx;
	public int maxy;
	public int defender_maxy;	// 방어측 배치 가능 최대 y
	public int warp_miny;		// 워프 가능 최소 y
}
