/*
 * A mover with a position, a speed and a list of waypoints. GetNextRunPoint takes one step along
 * them and spends a travel distance.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class MapRunner
{
    [SerializeField] public int Id;
    [SerializeField] public string Name;
    [SerializeField] public Vector2 Position;
    [SerializeField] public float Speed;
    [SerializeField] public bool IsRunning;
    [SerializeField] public int Index;
    [SerializeField] public int MaxIndex;
    [SerializeField] public List<Vector2> Points = new List<Vector2>();

    public MapRunner()
    {
        Name = "";
        Position = default;
        IsRunning = false;
    }

    public MapRunner(string name, Vector2 position)
    {
        Name = name;
        Position = position;
        IsRunning = false;
    }

    /// <summary>
    /// Each call heads for Points[index]. It returns true when the step is finished, because the
    /// distance is spent or no points are left. It returns false when it reaches a waypoint with
    /// distance to spare. For example, with start (0,0), Points[0] at (3,0) and dis=5, it gives end
    /// (3,0) and dis 2 and returns false. The next call from (3,0) sees zero distance, moves index
    /// to 1 and returns false. It then moves 2 toward Points[1], sets dis to 0 and returns true.
    /// </summary>
    public bool GetNextRunPoint(ref float dis, ref int index, Vector2 start, out Vector2 end)
    {
        if (dis < float.Epsilon || Points.Count == 0 || index >= Points.Count)
        {
            end = start;
            return true;
        }

        float nowDis = Vector2.Distance(start, Points[index]);
        if (nowDis < float.Epsilon)
        {
            end = start;
            index++;
            return dis < float.Epsilon;
        }

        if (nowDis < dis)
        {
            dis -= nowDis;
            end = Points[index];
            return false;
        }

        end = start + (Points[index] - start).normalized * dis;
        dis = 0;
        return true;
    }

    public void AddPoint(Vector2 position)
    {
        Points.Add(position);
    }
    public void Clear()
    { 
        Index = 0;
        MaxIndex = 0;
        Points.Clear();
    }
}
