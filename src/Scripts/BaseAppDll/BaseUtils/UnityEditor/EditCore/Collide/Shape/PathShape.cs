/*
 * Turns an ordered list of corner points into a widened path of straight RectShape pieces joined
 * by rounded ArcShape corners, and answers collision, containment and position queries by handing
 * them to those pieces. ProcessData builds the pieces in processedDatas, then cuts them at the
 * fractions in enableInfo so each run of the path gets its enable flag and subMeshId from
 * sliceInfo. The query methods run ProcessData lazily on first use through the private processed
 * flag. GetMesh and GetTotalLength instead read processedDatas as it stands, so processing must
 * already have happened. GetMesh emits quads whose u coordinate repeats every meshSize units, with
 * triangles grouped by subMeshId.
 */
using System.Collections.Generic;
using UnityEngine;

#region Alias
#pragma warning disable
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
#pragma warning restore
#endregion

[System.Serializable]
[EditorName("路径")]
public class PathCollide : TriggerCollide
{
    /// <summary>
    /// World length over which the texture's u coordinate runs from 0 to 1 before wrapping.
    /// </summary>
    public const float meshSize = 100;
    /// <summary>
    /// Corners in path order. x and y are the position, and for every corner except the first and
    /// last, z is the radius of the rounding arc there.
    /// </summary>
    public List<Vector3> pathData = new List<Vector3>();
    public float pathWidth = 1;
    /// <summary>
    /// Angle step in degrees used when tessellating arcs in GetMesh.
    /// </summary>
    public float arcDivide = 1;
    /// <summary>
    /// Fractions of the total length, from 0 to 1, where one slice ends and the next begins, read
    /// in list order. When non-empty, sliceInfo needs one more entry than this list.
    /// </summary>
    public List<float> enableInfo = new List<float>();
    [System.Serializable]
    public struct SlicedPath
    {
        public bool enable;
        public int subMeshId;
        public SlicedPath(int subMeshId, bool enable)
        {
            this.subMeshId = subMeshId;
            this.enable = enable;
        }
    }
    /// <summary>
    /// Enable state and submesh for each slice; entry k covers the path between enableInfo[k−1] and
    /// enableInfo[k]. With no cut points only entry 0 is read, and with no entries every piece is
    /// disabled on submesh 0.
    /// </summary>
    public List<SlicedPath> sliceInfo = new List<SlicedPath>();

    /// <summary>
    /// Pieces in path order, with each interior corner giving a straight piece followed by its arc,
    /// plus any extra pieces made by slice cuts.
    /// </summary>
    public List<CollideShapes> processedDatas;
    /// <summary>
    /// Private and not marked for serialization, so it starts false after load. Once true, edits to
    /// pathData need an explicit ProcessData call to take effect.
    /// </summary>
    private bool processed;

    /// <summary>
    /// Rebuilds processedDatas from pathData in three stages: nudging duplicate points, building
    /// straight and arc pieces, then cutting and labelling pieces by slice. It does not set
    /// processed itself.
    /// </summary>
    public void ProcessData()
    {
        // Reset first so that a path with fewer than two points leaves an empty list rather than
        // stale pieces.
        processedDatas = new List<CollideShapes>();
        //消除重复点
        if (pathData != null && pathData.Count > 1)
        {
            // Any point equal to another under Vector3 equality is moved by up to 10 units in x
            // and y, which keeps legs from having zero length. The move is written back into
            // pathData, and z is left unchanged.
            for (int i = 0; i < pathData.Count; i++)
            {
                for (int x = 0; x < pathData.Count; x++)
                {
                    if (i != x && pathData[i] == pathData[x])
                    {
                        pathData[i] += (Vector3)Random.insideUnitCircle * 10;
                    }
                }
            }

            //生成划分数据
            processedDatas = new List<CollideShapes>();
            // from holds the start of the next straight piece: the first point, then each corner's
            // exit tangent point.
            Vector2 from = pathData[0];
            for (int i = 1; i < pathData.Count; i++)
            {
                // An interior corner emits a straight piece up to its entry tangent point, then
                // the arc; the last point emits the final straight piece.
                if (i != pathData.Count - 1)
                {
                    //sita点对于attr点的向量
                    Vector2 attrVec = pathData[i - 1] - pathData[i];
                    Vector2 reAttrVec = pathData[i + 1] - pathData[i];
                    //attr向量与sita向量构成的夹角的一半的与sina的乘积为弧形的的半径
                    float radius = pathData[i].z / Mathf.Sin(Vector2.Angle(attrVec, reAttrVec) * Mathf.Deg2Rad / 2);
                    //计算弧形圆心（attr角的角平分线与弧形半径的相交点，即角平分线上的与sita点的距离为弧形圆心）
                    Vector2 arcCenter = pathData[i];
                    // Turning the leg toward the previous point by half the signed corner angle
                    // points it along the bisector, where the centre lies.
                    arcCenter += attrVec.Rotate(Vector2.SignedAngle(attrVec, reAttrVec) / 2).normalized * radius;
                    //attr向量与弧形切线相切，构成直角三角形边相互的关系是，与tan的积为弧形半径，求出斜边为attr向量与弧形的切线的距离
                    float distance = radius * Mathf.Cos(Vector2.Angle(attrVec, reAttrVec) * Mathf.Deg2Rad / 2);
                    //得到attr点到弧形切线点的向量
                    Vector2 attrSide = (Vector2)pathData[i] + attrVec.normalized * distance;
                    // The tangent distance radius·cos(θ/2) equals z / tan(θ/2). In the RectShape
                    // calls, the first argument is the later end. The first piece gets a To cap,
                    // the last a From cap, and the single piece of a two-point path gets Both.
                    Vector2 reAttrSide = (Vector2)pathData[i] + reAttrVec.normalized * distance;
                    //不断输出块状
                    processedDatas.Add(new RectShape(attrSide, from, pathWidth
                        , i == 1 ? SideState.To : SideState.None));
                    //缓存顶点
                    from = reAttrSide;
                    //根据弧形另一端的位置生成弧线
                    if (Vector2.SignedAngle(attrSide - arcCenter, reAttrSide - arcCenter) > 0)
                    {
                        // Arcs are stored so the signed angle from their from end to their to end
                        // is positive.
                        processedDatas.Add(new ArcShape(arcCenter, attrSide, reAttrSide
                            , pathWidth));
                    }
                    else
                    {
                        // When the path turns clockwise the ends are swapped and reversed is set.
                        // Splitting and meshing read reversed to know which end comes first along
                        // the path.
                        processedDatas.Add(new ArcShape(arcCenter, reAttrSide, attrSide
                            , pathWidth, SideState.None, true));
                    }
                }
                else
                {
                    processedDatas.Add(new RectShape(pathData[i], from, pathWidth, pathData.Count == 2 ? SideState.Both : SideState.From));
                }
            }
            // With cut points, walk the pieces while calcCount holds the path length already
            // assigned and currCheckIndex the next fraction to cut at. Because pieces are inserted
            // during the walk, the loop bound grows with the list.
            if (enableInfo.Count > 0)
            {
                int currCheckIndex = 0;
                float totalLength = GetTotalLength();
                float calcCount = 0;
                for (int i = 0; i < processedDatas.Count; i++)
                {
                    var data = processedDatas[i];
                    // A cut is due when this piece would carry the running total past the next
                    // fraction. Example: total 100, enableInfo [0.3], pieces of 20 then 50. The
                    // first reaches 0.2 and simply takes slice 0. The second reaches 0.7, so it is
                    // cut 10 units in: the first 10 take slice 0, and the 40-unit remainder,
                    // visited next, takes slice 1.
                    if (currCheckIndex < enableInfo.Count && (calcCount + data.Length) / totalLength > enableInfo[currCheckIndex])
                    {
                        //当前线段并不是全部处在判定点之前的，需要将其分割
                        float ratio = (enableInfo[currCheckIndex] * totalLength - calcCount) / data.Length;
                        // ratio is the share of this piece that lies before the cut.
                        Vector2 point = data.GetPosition(ratio);
                        if (data is RectShape rect)
                        {
                            SideState sideState = SideState.None;
                            SideState secondSideState = SideState.None;
                            // If both slices share an enable state, the cut gets no caps. If the
                            // state flips, the first part gets From and the second To, so each run
                            // is closed off. The first part keeps the original's To cap and the
                            // second keeps its From cap.
                            if (sliceInfo[currCheckIndex + 1].enable == sliceInfo[currCheckIndex].enable)
                            {
                                switch (rect.sideState)
                                {
                                    case SideState.None:
                                        sideState = SideState.None;
                                        secondSideState = SideState.None;
                                        break;
                                    case SideState.From:
                                        sideState = SideState.None;
                                        secondSideState = SideState.From;
                                        break;
                                    case SideState.To:
                                        sideState = SideState.To;
                                        secondSideState = SideState.None;
                                        break;
                                    case SideState.Both:
                                        sideState = SideState.To;
                                        secondSideState = SideState.From;
                                        break;
                                }
                            }
                            else
                            {
                                switch (rect.sideState)
                                {
                                    case SideState.None:
                                        sideState = SideState.From;
                                        secondSideState = SideState.To;
                                        break;
                                    case SideState.From:
                                        sideState = SideState.From;
                                        secondSideState = SideState.Both;
                                        break;
                                    case SideState.To:
                                        sideState = SideState.Both;
                                        secondSideState = SideState.To;
                                        break;
                                    case SideState.Both:
                                        sideState = SideState.Both;
                                        secondSideState = SideState.Both;
                                        break;
                                }
                            }
                            // The earlier part runs from the cut point to rect.to, is inserted at
                            // i and takes the current slice. The remainder replaces the original
                            // at i + 1, so the next pass visits it and can cut it again at a later
                            // fraction.
                            processedDatas.Insert(i, new RectShape(point, rect.to, rect.width, sideState));
                            processedDatas[i].enabled = sliceInfo[currCheckIndex].enable;
                            processedDatas[i].subMeshId = sliceInfo[currCheckIndex].subMeshId;
                            processedDatas[i + 1] = new RectShape(rect.from, point, rect.width, secondSideState);
                        }
                        else if (data is ArcShape arc)
                        {
                            SideState sideState = SideState.None;
                            SideState secondSideState = SideState.None;
                            if (sliceInfo[currCheckIndex + 1].enable == sliceInfo[currCheckIndex].enable)
                            {
                                switch (arc.sideState)
                                {
                                    case SideState.None:
                                        sideState = SideState.None;
                                        secondSideState = SideState.None;
                                        break;
                                    case SideState.From:
                                        sideState = SideState.None;
                                        secondSideState = SideState.From;
                                        break;
                                    case SideState.To:
                                        sideState = SideState.To;
                                        secondSideState = SideState.None;
                                        break;
                                    case SideState.Both:
                                        sideState = SideState.To;
                                        secondSideState = SideState.From;
                                        break;
                                }
                            }
                            else
                            {
                                switch (arc.sideState)
                                {
                                    case SideState.None:
                                        sideState = SideState.From;
                                        secondSideState = SideState.To;
                                        break;
                                    case SideState.From:
                                        sideState = SideState.From;
                                        secondSideState = SideState.Both;
                                        break;
                                    case SideState.To:
                                        sideState = SideState.Both;
                                        secondSideState = SideState.To;
                                        break;
                                    case SideState.Both:
                                        sideState = SideState.Both;
                                        secondSideState = SideState.Both;
                                        break;
                                }
                            }
                            // A reversed arc is travelled from its to end, so its earlier part is
                            // the span from the cut point to arc.to; otherwise it is arc.from to
                            // the cut point.
                            if (arc.reversed)
                            {
                                processedDatas.Insert(i, new ArcShape(arc.center, point, arc.to,
                            arc.width, sideState, arc.reversed));
                            }
                            else
                            {
                                processedDatas.Insert(i, new ArcShape(arc.center, arc.from, point,
                            arc.width, sideState, arc.reversed));
                            }
                            processedDatas[i].enabled = sliceInfo[currCheckIndex].enable;
                            processedDatas[i].subMeshId = sliceInfo[currCheckIndex].subMeshId;
                            if (arc.reversed)
                            {
                                processedDatas[i + 1] = new ArcShape(arc.center, arc.from, point
                            , arc.width, secondSideState, arc.reversed);
                            }
                            else
                            {
                                processedDatas[i + 1] = new ArcShape(arc.center, point, arc.to,
                            arc.width, secondSideState, arc.reversed);
                            }
                        }
                        // The running total moves only to the cut position, since just the first
                        // part of the piece has been used.
                        calcCount = enableInfo[currCheckIndex] * totalLength;
                        currCheckIndex++;
                    }
                    else
                    {
                        // Pieces that end before the next cut, and every piece after the last cut,
                        // take the current slice. The last case reads sliceInfo[enableInfo.Count].
                        data.enabled = sliceInfo[currCheckIndex].enable;
                        data.subMeshId = sliceInfo[currCheckIndex].subMeshId;

                        calcCount = calcCount + data.Length;
                    }
                }
            }
            else if (sliceInfo.Count > 0)
            {
                // Without cut points the first slice labels the whole path.
                foreach (var data in processedDatas)
                {
                    data.enabled = sliceInfo[0].enable;
                    data.subMeshId = sliceInfo[0].subMeshId;
                }
            }
            else
            {
                foreach (var data in processedDatas)
                {
                    data.enabled = false;
                    data.subMeshId = 0;
                }
            }
        }
    }

    /// <summary>
    /// Builds one quad strip over all pieces in order, grouping triangles by subMeshId. Quads share
    /// no vertices, so u can drop from 1 back to 0 at a tile edge. calcUVStart carries the u
    /// reached at the end of one piece into the next, so the texture runs on without restarting.
    /// </summary>
    public Mesh GetMesh(MeshFilter meshFilter)
    {
        Mesh mesh = meshFilter.mesh;
        if (mesh == null)
        {
            meshFilter.mesh = new Mesh();
        }

        List<Vector3> points = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        Dictionary<int, List<int>> tones = new Dictionary<int, List<int>>();
        float calcUVStart = 0;
        foreach (var data in processedDatas)
        {
            if (data is RectShape rect)
            {
                float calcCheckedCount = 0;
                float count;
                while (true)
                {
                    // count is the world length left before u climbs from calcUVStart to 1.
                    count = (1 - calcUVStart) * meshSize;
                    // Example with meshSize 100, a start u of 0.6 and a 150-unit piece: tiles
                    // cover 0–40 with u 0.6→1 and 40–140 with u 0→1. Then 140 + 100 exceeds 150,
                    // so the loop stops and the tail covers 140–150 with u 0→0.1.
                    if (calcCheckedCount + count > rect.self.magnitude)
                    {
                        break;
                    }
                    // Quad vertices are the lt and rt corners stepped back along self by the start
                    // and end distances, with v 0 on the lt side and 1 on the rt side.
                    points.Add(rect.lt - rect.self.normalized * calcCheckedCount);
                    points.Add(rect.rt - rect.self.normalized * calcCheckedCount);
                    uvs.Add(new Vector2(calcUVStart, 0));
                    uvs.Add(new Vector2(calcUVStart, 1));

                    calcCheckedCount += count;
                    points.Add(rect.lt - rect.self.normalized * calcCheckedCount);
                    points.Add(rect.rt - rect.self.normalized * calcCheckedCount);

                    uvs.Add(new Vector2(1, 0));
                    uvs.Add(new Vector2(1, 1));

                    if (!tones.ContainsKey(data.subMeshId))
                    {
                        tones[data.subMeshId] = new List<int>();
                    }

                    List<int> data1 = tones[data.subMeshId];
                    // Indices n−4 to n−1 are lt-start, rt-start, lt-end and rt-end. The two
                    // triangles are (rt-start, lt-end, rt-end) and (lt-end, rt-start, lt-start).
                    data1.Add(points.Count - 3);
                    data1.Add(points.Count - 2);
                    data1.Add(points.Count - 1);
                    data1.Add(points.Count - 2);
                    data1.Add(points.Count - 3);
                    data1.Add(points.Count - 4);
                    // After a full tile the next one starts at u = 0.
                    calcUVStart = 0;
                }
                // The tail covers whatever length remains and leaves u partway, to be continued by
                // the next piece.
                count = rect.self.magnitude - calcCheckedCount;
                points.Add(rect.lt - rect.self.normalized * calcCheckedCount);
                points.Add(rect.rt - rect.self.normalized * calcCheckedCount);

                uvs.Add(new Vector2(calcUVStart, 0));
                uvs.Add(new Vector2(calcUVStart, 1));

                calcCheckedCount += count;
                calcUVStart += (count / meshSize);
                points.Add(rect.lt - rect.self.normalized * calcCheckedCount);
                points.Add(rect.rt - rect.self.normalized * calcCheckedCount);
                uvs.Add(new Vector2(calcUVStart, 0));
                uvs.Add(new Vector2(calcUVStart, 1));

                if (!tones.ContainsKey(data.subMeshId))
                {
                    tones[data.subMeshId] = new List<int>();
                }

                List<int> data0 = tones[data.subMeshId];
                data0.Add(points.Count - 3);
                data0.Add(points.Count - 2);
                data0.Add(points.Count - 1);
                data0.Add(points.Count - 2);
                data0.Add(points.Count - 3);
                data0.Add(points.Count - 4);
            }
            else if (data is ArcShape arc)
            {
                // This is the counter-clockwise span in degrees, within (0, 360].
                float angle = Vector2.SignedAngle(arc.from - arc.center, arc.to - arc.center);
                // A negative signed angle is taken the long way round, and a zero angle becomes a
                // full 360°.
                angle = angle > 0 ? angle : angle + 360;

                float calcAngle = 0;

                Vector2 lt;
                Vector2 lb;
                // Reversed arcs start from the rt and rb corners and step clockwise, because every
                // rotation below is negated.
                if (arc.reversed)
                {
                    lt = arc.rt - arc.center;//左上点相对于中心点的位置
                    lb = arc.rb - arc.center;//左下点相对于中心点的位置
                }
                else
                {
                    lt = arc.lt - arc.center;//左上点相对于中心点的位置
                    lb = arc.lb - arc.center;//左下点相对于中心点的位置
                }

                while (true)
                {
                    // Each pass opens a quad with a vertex pair at the current angle and u; a
                    // later step closes it.
                    points.Add(arc.center + lt.Rotate((arc.reversed ? -1 : 1) * calcAngle));
                    points.Add(arc.center + lb.Rotate((arc.reversed ? -1 : 1) * calcAngle));
                    uvs.Add(new Vector2(calcUVStart, 0));
                    uvs.Add(new Vector2(calcUVStart, 1));

                    // u gained over one arcDivide step is the arc length 2πr·arcDivide/360 at
                    // arc.radius, divided by meshSize. Example: radius 10, arcDivide 1 and
                    // meshSize 100 give about 0.00175 per step.
                    float count = 2 * arc.radius * 3.1415926f * (arcDivide / 360) / meshSize;
                    // When the step would carry u past 1, the step is split where u hits 1 and a
                    // new tile starts at u = 0.
                    if (calcUVStart + count > 1)
                    {
                        if (calcAngle + arcDivide < angle)
                        {
                            // count2 is the angle in degrees at which u reaches exactly 1: the
                            // remaining (1 − u)·meshSize of length, converted to degrees at this
                            // radius.
                            float count2 = ((1 - calcUVStart) * meshSize * 360) / (2 * arc.radius * 3.1415926f);
                            points.Add(arc.center + lt.Rotate((arc.reversed ? -1 : 1) * (calcAngle + count2)));
                            points.Add(arc.center + lb.Rotate((arc.reversed ? -1 : 1) * (calcAngle + count2)));
                            uvs.Add(new Vector2(1, 0));
                            uvs.Add(new Vector2(1, 1));

                            if (!tones.ContainsKey(data.subMeshId))
                            {
                                tones[data.subMeshId] = new List<int>();
                            }

                            List<int> data1 = tones[data.subMeshId];
                            data1.Add(points.Count - 3);
                            data1.Add(points.Count - 2);
                            data1.Add(points.Count - 1);
                            data1.Add(points.Count - 2);
                            data1.Add(points.Count - 3);
                            data1.Add(points.Count - 4);

                            // The same positions are repeated with u = 0 to open the next tile.
                            points.Add(arc.center + lt.Rotate((arc.reversed ? -1 : 1) * (calcAngle + count2)));
                            points.Add(arc.center + lb.Rotate((arc.reversed ? -1 : 1) * (calcAngle + count2)));
                            uvs.Add(new Vector2(0, 0));
                            uvs.Add(new Vector2(0, 1));

                            // u after the full step, minus the one tile just closed.
                            calcUVStart += 2 * arc.radius * 3.1415926f * (arcDivide / 360) / meshSize - 1;
                            calcAngle += arcDivide;
                            points.Add(arc.center + lt.Rotate((arc.reversed ? -1 : 1) * calcAngle));
                            points.Add(arc.center + lb.Rotate((arc.reversed ? -1 : 1) * calcAngle));
                            uvs.Add(new Vector2(calcUVStart, 0));
                            uvs.Add(new Vector2(calcUVStart, 1));

                            if (!tones.ContainsKey(data.subMeshId))
                            {
                                tones[data.subMeshId] = new List<int>();
                            }

                            List<int> data2 = tones[data.subMeshId];
                            data2.Add(points.Count - 3);
                            data2.Add(points.Count - 2);
                            data2.Add(points.Count - 1);
                            data2.Add(points.Count - 2);
                            data2.Add(points.Count - 3);
                            data2.Add(points.Count - 4);

                        }
                        else
                        {
                            // On the last step only remainAngle is left, and the wrap is drawn
                            // only if u reaches 1 within it.
                            float count2 = ((1 - calcUVStart) * meshSize * 360) / (2 * arc.radius * 3.1415926f);
                            var remainAngle = angle - calcAngle;
                            if (remainAngle > count2)
                            {
                                points.Add(arc.center + lt.Rotate((arc.reversed ? -1 : 1) * (calcAngle + count2)));
                                points.Add(arc.center + lb.Rotate((arc.reversed ? -1 : 1) * (calcAngle + count2)));
                                uvs.Add(new Vector2(1, 0));
                                uvs.Add(new Vector2(1, 1));

                                if (!tones.ContainsKey(data.subMeshId))
                                {
                                    tones[data.subMeshId] = new List<int>();
                                }

                                List<int> data1 = tones[data.subMeshId];
                                data1.Add(points.Count - 3);
                                data1.Add(points.Count - 2);
                                data1.Add(points.Count - 1);
                                data1.Add(points.Count - 2);
                                data1.Add(points.Count - 3);
                                data1.Add(points.Count - 4);

                                points.Add(arc.center + lt.Rotate((arc.reversed ? -1 : 1) * (calcAngle + count2)));
                                points.Add(arc.center + lb.Rotate((arc.reversed ? -1 : 1) * (calcAngle + count2)));
                                uvs.Add(new Vector2(0, 0));
                                uvs.Add(new Vector2(0, 1));

                                // Drop u by one tile before adding the remaining angle's length.
                                calcUVStart--;
                            }
                            calcUVStart += 2 * arc.radius * 3.1415926f * (remainAngle / 360) / meshSize;
                            points.Add(arc.center + lt.Rotate((arc.reversed ? -1 : 1) * angle));
                            points.Add(arc.center + lb.Rotate((arc.reversed ? -1 : 1) * angle));
                            uvs.Add(new Vector2(calcUVStart, 0));
                            uvs.Add(new Vector2(calcUVStart, 1));

                            if (!tones.ContainsKey(data.subMeshId))
                            {
                                tones[data.subMeshId] = new List<int>();
                            }

                            List<int> data2 = tones[data.subMeshId];
                            data2.Add(points.Count - 3);
                            data2.Add(points.Count - 2);
                            data2.Add(points.Count - 1);
                            data2.Add(points.Count - 2);
                            data2.Add(points.Count - 3);
                            data2.Add(points.Count - 4);
                            calcAngle = angle;
                        }
                        // Setting calcAngle to angle in the last-step branch ends the loop here;
                        // otherwise the next pass opens a quad at the new angle.
                        if (calcAngle < angle) continue;
                        break;
                    }
                    else if (calcAngle + arcDivide >= angle)
                    {
                        // The final step fits without a wrap, so the tail after the loop closes
                        // the open quad out to the full angle.
                        break;
                    }
                    else
                    {
                        // An ordinary step: advance u and the angle by one arcDivide and close the
                        // quad.
                        calcUVStart += 2 * arc.radius * 3.1415926f * (arcDivide / 360) / meshSize;
                        calcAngle += arcDivide;
                        points.Add(arc.center + lt.Rotate((arc.reversed ? -1 : 1) * calcAngle));
                        points.Add(arc.center + lb.Rotate((arc.reversed ? -1 : 1) * calcAngle));
                        uvs.Add(new Vector2(calcUVStart, 0));
                        uvs.Add(new Vector2(calcUVStart, 1));

                        if (!tones.ContainsKey(data.subMeshId))
                        {
                            tones[data.subMeshId] = new List<int>();
                        }

                        List<int> data1 = tones[data.subMeshId];
                        data1.Add(points.Count - 3);
                        data1.Add(points.Count - 2);
                        data1.Add(points.Count - 1);
                        data1.Add(points.Count - 2);
                        data1.Add(points.Count - 3);
                        data1.Add(points.Count - 4);
                    }
                }

                // A loop that already reached angle leaves no open quad, so go on to the next
                // piece.
                if (calcAngle >= angle) continue;
                // Otherwise the quad opened at the loop top is closed at the end angle, with u
                // advanced by the remaining arc length.
                float angle1 = angle - calcAngle;
                calcUVStart += 2 * arc.radius * 3.1415926f * (angle1 / 360) / meshSize;
                points.Add(arc.center + lt.Rotate((arc.reversed ? -1 : 1) * angle));
                points.Add(arc.center + lb.Rotate((arc.reversed ? -1 : 1) * angle));
                uvs.Add(new Vector2(calcUVStart, 0));
                uvs.Add(new Vector2(calcUVStart, 1));

                if (!tones.ContainsKey(data.subMeshId))
                {
                    tones[data.subMeshId] = new List<int>();
                }

                List<int> data3 = tones[data.subMeshId];
                data3.Add(points.Count - 3);
                data3.Add(points.Count - 2);
                data3.Add(points.Count - 1);
                data3.Add(points.Count - 2);
                data3.Add(points.Count - 3);
                data3.Add(points.Count - 4);
            }
        }
        mesh.Clear();
        // One submesh per material on this object's MeshRenderer; every subMeshId used by a piece
        // must be below that count for SetTriangles.
        mesh.subMeshCount = meshFilter.GetComponent<MeshRenderer>().materials.Length;
        mesh.SetVertices(points);
        mesh.SetUVs(0, uvs);
        // Each subMeshId's index list becomes that submesh's triangles; after Clear, submeshes
        // that no piece uses have none.
        foreach (var area in tones)
        {
            mesh.SetTriangles(area.Value, area.Key);
        }
        return mesh;
    }

    /// <summary>
    /// 获取经过路径中t比例的位置
    /// </summary>
    public Vector2 GetPosition(float t)
    {
        // The first query processes the path once.
        if (!processed)
        {
            processed = true;
            ProcessData();
        }
        int length = pathData.Count;
        switch (length)
        {
            // With fewer than three points the answer comes straight from pathData. None gives the
            // origin, one gives that point, and two interpolate along the straight line with t
            // unclamped.
            case 0:
                return Vector2.zero;
            case 1:
                return pathData[0];
            case 2:
                return (Vector2)pathData[0] + ((Vector2)pathData[1] - (Vector2)pathData[0]) * t;
            default:
                // Otherwise find the first piece whose cumulative end reaches fraction t of the
                // total and map t into it. Example: pieces of 20 and 50 and t = 0.5. The first
                // ends at 0.29 and the second at 1.0, so the local value is (35 − 20)/50 = 0.3.
                float totalLength = GetTotalLength();
                float calcCount = 0;
                foreach (var data in processedDatas)
                {
                    var preCount = calcCount;
                    calcCount += data.Length;
                    if (calcCount / totalLength >= t)
                    {
                        // A zero-length piece returns its start, which avoids dividing by zero.
                        return Mathf.Approximately(data.Length, 0) ? data.GetPosition(0) : data.GetPosition((t * totalLength - preCount) / data.Length);
                    }
                }
                break;
        }
        // Reached when t is past the end of the path or there are no pieces.
        return default(Vector2);
    }

    /// <summary>
    /// Sums the piece lengths without processing first, so the result only reflects pathData after
    /// ProcessData has run.
    /// </summary>
    public float GetTotalLength()
    {
        float length = 0;
        foreach (var data in processedDatas)
        {
            length += data.Length;
        }
        return length;
    }

    /// <summary>
    /// Each piece appends its own crossings with the segment, so points collects hits for the whole
    /// path in piece order.
    /// </summary>
    public override void CheckCollide(Vector2 start, Vector2 end, List<KeyValuePair<bool, Vector2>> points)
    {
        if (!processed)
        {
            processed = true;
            ProcessData();
        }
        foreach (CollideShapes shapes in processedDatas)
        {
            shapes.CheckCollide(start, end, points);
        }

    }

    /// <summary>
    /// True as soon as any piece contains the point.
    /// </summary>
    public override bool CheckInclude(Vector2 point)
    {
        if (!processed)
        {
            processed = true;
            ProcessData();
        }
        foreach (CollideShapes shapes in processedDatas)
        {
            if (shapes.CheckInclude(point))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// The same search, but through each piece's CheckIncludeNoEnable.
    /// </summary>
    public bool CheckIncludeNoEnable(Vector2 point)
    {
        if (!processed)
        {
            processed = true;
            ProcessData();
        }
        foreach (CollideShapes shapes in processedDatas)
        {
            if (shapes.CheckIncludeNoEnable(point))
            {
                return true;
            }
        }
        return false;
    }
}
