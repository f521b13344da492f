/// <summary>
/// Rectangle stored as an origin and a size; xMax, yMax and center are recomputed from those fields
/// on each read, and contains counts all four edges as inside, so with x 0 and width 10 a point at
/// x 10 is contained, while a negative width or height makes contains false for every point.
/// </summary>
public struct TKRect
{
    public float x;
    public float y;
    public float width;
    public float height;

    public float xMax
    {
        get{ return this.x + this.width; }
    }

    public float yMax
    {
        get{ return this.y + this.height; }
    }

    public UnityEngine.Vector2 center
    {
        get{ return new UnityEngine.Vector2(x + width / 2F, y + height / 2F); }
    }

    public bool contains(UnityEngine.Vector2 point)
    {
        if (x <= point.x && y <= point.y && xMax >= point.x && yMax >= point.y)
        {
            return true;
        }
        return false;
    }

    public override string ToString()
    {
        return string.Format("TKRect: x: {0}, xMax: {1}, y: {2}, yMax: {3}, width: {4}, height: {5}, center: {6}",
            x,
            xMax,
            y,
            yMax,
            width,
            height,
            center);
    }
}
