/*
 * Tests RepTile maps built the way the editor builds them. NewMap resets the engine and creates a
 * mono asset with a one-cell "Cube" and a multi asset with a two-cell "Wide". It registers both
 * with Resources under the set name and creates a map whose tile set is loaded from those
 * registrations. Tiles then go in through PlaceTile, and the tests check them through the Public
 * queries, casts, region splitting, layers, the Awake rebuild and the mesh and gizmo helpers.
 * NewMap sets the cube and wide ids and the two asset fields, so PlaceCube and PlaceWide work only
 * after it has run in the same test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepTile;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// RepTile's jobs, with maps made as the editor makes them: a tile set whose assets are
/// registered with Resources, Core.Maps.CreateMap, AssignTileSet and PlaceTile.
/// </summary>
public class RepTileTests
{
    /// <summary>
    /// Given new values on every NewMap. Placements refer to the definitions only through these
    /// ids.
    /// </summary>
    Guid cube, wide;
    MonoTilesAsset monoAsset;
    MultiTilesAsset multiAsset;

    // A one-cell "Cube" and a "Wide" tile two cells long on x.
    Map NewMap(string setName = "Test")
    {
        Engine.Reset();
        monoAsset = ScriptableObject.CreateInstance<MonoTilesAsset>();
        multiAsset = ScriptableObject.CreateInstance<MultiTilesAsset>();
        var cubeTile = new MonoTile { Name = "Cube", Prefab = Prefab("Cube"), ID = Guid.NewGuid() };
        var wideTile = new MultiTile { Name = "Wide", Prefab = Prefab("Wide"), ID = Guid.NewGuid() };
        // The sub-object at offset (1,0,0) makes Wide cover its pivot cell and the cell one step
        // along +x.
        wideTile.SubObjects.Add(new int3(1, 0, 0), new MultiTileSubObject());
        monoAsset.definitions.Add(cubeTile.ID, cubeTile);
        multiAsset.definitions.Add(wideTile.ID, wideTile);
        cube = cubeTile.ID;
        wide = wideTile.ID;
        // Registered under names built from setName, the same name passed to
        // LoadRuntimeDefinitionsOnly and AssignTileSet.
        Resources.Register(setName + "MonoTiles", monoAsset);
        Resources.Register(setName + "MultiTiles", multiAsset);
        Map map = Core.Maps.CreateMap();
        map.AssignTileSet(setName, Core.TileSets.LoadRuntimeDefinitionsOnly(setName));
        return map;
    }

    static GameObject Prefab(string name)
    {
        var g = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
        // A mesh from (0,0,0) to (1,1,1), a unit cube with one corner at the prefab's origin.
        g.GetComponent<MeshFilter>().sharedMesh = Utility.MeshUtility.Cube.GetMeshInstance(new RepTile.Bounds(0, 1, 0, 1, 0, 1));
        Resources.Register("Prefabs/" + name, g);
        return g;
    }

    /// <summary>
    /// MonoTileObject(0,0) is unturned and unflipped; the first test places one with (1,1) to show
    /// a turn and a flip.
    /// </summary>
    void PlaceCube(Map map, int x, int y, int z, int layer = 0) => map.PlaceTile(layer, new int3(x, y, z), new MonoTileObject(0, 0), cube);
    /// <summary>
    /// The multi-tile object is built with the same pivot it is placed at.
    /// </summary>
    void PlaceWide(Map map, int3 pivot) => map.PlaceTile(0, pivot, new MultiTileObject(pivot, 0, 0), wide);

    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-4f, $"expected {expected}, got {actual}");

    [Fact]
    public void PlacedTilesSpawnTheirPrefabAtTheCellRotatedFlippedAndScaledToTheGrid()
    {
        Map map = NewMap();
        // Cells 2 wide on x and z and 1 tall. The spawned cube gets scale (-2,1,2): -2 for the
        // flip on x.
        map.GridSize = new Vector2(2, 1);
        map.PlaceTile(0, new int3(1, 0, 2), new MonoTileObject(1, 1), cube);
        PlaceWide(map, new int3(4, 0, 0));

        GameObject tile = Public.GetGameObjectAtIndex(map, new int3(1, 0, 2), 0);
        Assert.Equal("Cube(Clone)", tile.name);
        Assert.Same(map.transform, tile.transform.parent);
        // Cell (1,0,2) begins at (2,0,4); the turned, flipped copy sits at (3,0,5), and its local
        // x axis now points back.
        Near(new Vector3(3, 0, 5), tile.transform.position);
        Near(new Vector3(-2, 1, 2), tile.transform.localScale);
        Near(Vector3.back, tile.transform.rotation * Vector3.right);

        GameObject wideObject = Public.GetGameObjectAtIndex(map, new int3(4, 0, 0), 0);
        // Both cells of the Wide tile return the same object, and the cell past its end is free.
        Assert.Same(wideObject, Public.GetGameObjectAtIndex(map, new int3(5, 0, 0), 0));
        Assert.True(Public.CellOccupied(map, new int3(5, 0, 0), 0));
        Assert.False(Public.CellOccupied(map, new int3(6, 0, 0)));
    }

    [Fact]
    public void CastsFindTheCellAndTheSideTheyEnter()
    {
        Map map = NewMap();
        map.AddLayer();
        PlaceCube(map, 0, 0, 3, 1);
        PlaceCube(map, 2, 1, 3);
        Vector3 origin = new Vector3(0.5f, 0.5f, 0.5f);

        // Forward from the centre of cell (0,0,0), the first tile is the layer 1 cube at (0,0,3),
        // with hitSide (0,0,1).
        CastInfo hit = Public.TileCast(map, origin, Vector3.forward);
        Assert.True(hit.hitSuccess);
        Assert.Equal(new int3(0, 0, 3), hit.hitIndex);
        Assert.Equal(new int3(0, 0, 1), hit.hitSide);
        // The int argument limits the cast to layer 0, which is empty on that path. The float 2 is
        // a distance that stops short of z = 3.
        Assert.False(Public.TileCast(map, origin, Vector3.forward, 0).hitSuccess);
        Assert.False(Public.TileCast(map, origin, Vector3.forward, 2f).hitSuccess);
        Assert.True(Public.TileCast(map, new Ray(origin, Vector3.forward), 4f, 1).hitSuccess);

        // Straight down onto empty cell (2,0,4), the grid cast reports the grid plane, at y 0.01.
        CastInfo grid = Public.GridCast(map, new Ray(new Vector3(2.5f, 5, 4.5f), Vector3.down));
        Assert.Equal(new int3(2, 0, 4), grid.hitIndex);
        Assert.Equal(0.01f, grid.intersectionPt.y, 4);

        // Down through (2.5,5,3.5) the compound cast finds the layer 0 cube at (2,1,3). Where no
        // tile lies, as at z 4.5, it gives the grid cell (2,0,4).
        CastInfo compound = Public.CompoundCast(map, new Vector3(2.5f, 5, 3.5f), Vector3.down);
        Assert.Equal(new int3(2, 1, 3), compound.hitIndex);
        Assert.Equal(new int3(0, -1, 0), compound.hitSide);
        Assert.Equal(new int3(2, 0, 4), Public.CompoundCast(map, new Vector3(2.5f, 5, 4.5f), Vector3.down).hitIndex);
    }

    [Fact]
    public void TileCastOnLargeCellsVisitsOnlyTheCellsTheSegmentCrosses()
    {
        Map map = NewMap();
        map.GridSize = new Vector2(2, 2);
        // With 2-unit cells, cube (2,0,0) covers x 4 to 6 and y 0 to 2, beside the path the cast
        // takes. The hit must be (2,2,0) and not this cube.
        PlaceCube(map, 2, 0, 0);
        PlaceCube(map, 2, 2, 0);

        CastInfo hit = Public.TileCast(map, new Vector3(1.9f, 0.1f, 0.5f), new Vector3(4, 4, 0), 1f);

        Assert.Equal(new int3(2, 2, 0), hit.hitIndex);
        Assert.Equal(new int3(0, 1, 0), hit.hitSide);
    }

    [Fact]
    public void CellQueriesCountAndLocateTilesOnAMovedMap()
    {
        Map map = NewMap();
        Assert.True(Public.MapIsEmpty(map));
        map.AddLayer();
        PlaceCube(map, 1, 0, 1);
        PlaceCube(map, 1, 0, 1, 1);
        PlaceCube(map, 2, 0, 1);
        map.transform.position = new Vector3(10, 0, 0);
        map.transform.rotation = Quaternion.Euler(0, 90, 0);

        Assert.False(Public.MapIsEmpty(map));
        // With true the count takes in all three tiles; with false it gives 2.
        Assert.Equal(3, Public.GetTotalTileCount(map, true));
        Assert.Equal(2, Public.GetTotalTileCount(map, false));
        Assert.Equal(2, Public.GetGameObjectsAtIndex(map, new int3(1, 0, 1)).Length);
        Assert.Null(Public.GetGameObjectAtIndex(map, new int3(2, 0, 1), 1));
        Assert.False(Public.CellOccupied(map, new int3(1, 0, 1), 5));
        // Local (1,0,1) under a quarter turn about y becomes (1,0,-1), and the move adds 10 on x,
        // giving (11,0,-1). The centre (1.5,0.5,1.5) maps in the same way to (11.5,0.5,-1.5) and
        // back again to the index.
        Near(new Vector3(11, 0, -1), Public.CellIndexToWorldPoint(map, new int3(1, 0, 1)));
        Near(new Vector3(11.5f, 0.5f, -1.5f), Public.CellIndexCenterToWorldPoint(map, new int3(1, 0, 1)));
        Assert.Equal(new int3(1, 0, 1), Public.WorldPointToCellIndex(map, new Vector3(11.5f, 0.5f, -1.5f)));
    }

    [Fact]
    public void RemoveAtIndexReturnsEveryCoveredCellAndDestroysTheObjects()
    {
        Map map = NewMap();
        map.AddLayer();
        PlaceWide(map, new int3(0, 0, 0));
        PlaceCube(map, 1, 0, 0, 1);
        PlaceCube(map, 3, 0, 0);
        PlaceCube(map, 3, 0, 0, 1);
        GameObject wideObject = Public.GetGameObjectAtIndex(map, new int3(0, 0, 0), 0);

        // Index (1,0,0) on every layer: the Wide tile on layer 0 gives both its cells (0,0,0) and
        // (1,0,0), and the layer 1 cube adds (1,0,0) again.
        List<int3> removed = Public.RemoveAtIndex(map, new int3(1, 0, 0));
        // The Wide object counts as destroyed only after a frame; the == null check relies on
        // Unity's comparison for destroyed objects.
        Engine.Frame();

        Assert.Equal(new[] { new int3(0, 0, 0), new int3(1, 0, 0), new int3(1, 0, 0) }, removed);
        Assert.True(wideObject == null);
        Assert.False(Public.CellOccupied(map, new int3(0, 0, 0)));

        // With layer 1 given, only that layer's cube goes, and the layer 0 cube at (3,0,0) stays.
        Assert.Single(Public.RemoveAtIndex(map, new int3(3, 0, 0), 1));
        Assert.True(Public.CellOccupied(map, new int3(3, 0, 0), 0));
        Assert.False(Public.CellOccupied(map, new int3(3, 0, 0), 1));
        Assert.Empty(Public.RemoveAtIndex(map, new int3(9, 0, 0), 0));
    }

    [Fact]
    public void ContiguousRegionsSplitIntoANewMapWithRespawnedTiles()
    {
        Map map = NewMap();
        PlaceCube(map, 0, 0, 0);
        PlaceCube(map, 0, 1, 0);
        PlaceCube(map, 5, 0, 0);
        PlaceCube(map, 6, 0, 0);
        PlaceCube(map, 6, 0, 1);

        // Two regions: the stack at x 0 and the three touching cubes at x 5 and 6. An empty cell
        // belongs to no region.
        Assert.Equal(2, Public.GetContiguousRegions(map).Count);
        Assert.Equal(3, Public.GetContiguousIndices(map, new int3(6, 0, 1)).Count);
        Assert.Empty(Public.GetContiguousIndices(map, new int3(3, 0, 0)));
        // The mean of the five indices: x (0+0+5+6+6)/5 = 3.4, y 1/5 = 0.2, z 1/5 = 0.2.
        Near(new Vector3(3.4f, 0.2f, 0.2f), Public.FindCenterOfMass(map));

        // The region holding (5,0,0) moves to a new map; its objects are respawned under the new
        // map's transform at the same indices.
        Map split = Public.NewMapFromContiguous(map, new int3(5, 0, 0));
        Engine.Frame();

        Assert.Equal(2, Public.GetTotalTileCount(map, false));
        Assert.Equal(3, Public.GetTotalTileCount(split, false));
        GameObject moved = Public.GetGameObjectAtIndex(split, new int3(6, 0, 1), 0);
        Assert.Same(split.transform, moved.transform.parent);
        Assert.Null(Public.GetGameObjectAtIndex(map, new int3(6, 0, 1), 0));
    }

    [Fact]
    public void LayersKeepLayerZeroAndFollowTheCurrentLayer()
    {
        Map map = NewMap();
        map.AddLayer();
        map.AddLayer();
        // Three layers, with the last one current. Removing layer 1 moves the current index down
        // to 1.
        map.curLayerIndex = 2;
        map.RemoveLayer(1);
        Assert.Equal(1, map.curLayerIndex);
        // Layer 0 is kept: the count stays at 2.
        map.RemoveLayer(0);
        Assert.Equal(2, map.layerCollection.Count);
        // An index past the end falls back to layer 0.
        map.curLayerIndex = 7;
        Assert.Same(map.layerCollection.LayerList[0], map.CurLayer);
    }

    [Fact]
    public void AwakeRebuildsFromTheTileSetAndDropsTilesWhoseDefinitionIsGone()
    {
        Map map = null;
        GameObject before = null;
        // The setup runs inside LoadScene, so the map's Awake rebuild happens after it. Clearing
        // the multi definitions first leaves Wide with no definition.
        Engine.LoadScene(() =>
        {
            map = NewMap();
            PlaceCube(map, 0, 0, 0);
            PlaceWide(map, new int3(2, 0, 0));
            before = Public.GetGameObjectAtIndex(map, new int3(0, 0, 0), 0);
            multiAsset.definitions.Clear();
        });

        GameObject after = Public.GetGameObjectAtIndex(map, new int3(0, 0, 0), 0);
        // The rebuild destroys the old cube object and spawns a new one, and the Wide tile is
        // dropped from (2,0,0).
        Assert.True(before == null);
        Assert.Equal("Cube(Clone)", after.name);
        Assert.False(Public.CellOccupied(map, new int3(2, 0, 0)));

        // An id map without its tile set, as after loading, finds the set by name.
        Map loaded = NewMap("Loaded");
        PlaceCube(loaded, 0, 0, 0);
        IDMap ids = loaded.layerCollection.idMap.GetCopy();
        ids.tileSet = null;
        TileObject tile = loaded.layerCollection.LayerList[0].tiles[new int3(0, 0, 0)];
        // The copy has no tile set, so it must find the one named "Loaded" to keep the cube's key
        // and return its id.
        ids.DumpInvalidBytes();
        Assert.Equal(cube, ids.GetID(tile));
        // Cleared again so HasValidDefinition also has to find the set by name itself.
        ids.tileSet = null;
        Assert.True(ids.HasValidDefinition(tile));
    }

    [Fact]
    public void MapsAfterASplitStillRebuildOnAwake()
    {
        Map map = NewMap();
        PlaceCube(map, 0, 0, 0);
        Public.NewMapFromIndexList(map, new List<int3> { new int3(0, 0, 0) });

        // A map created after a split still reports a rebuild.
        Assert.True(Core.Maps.CreateMap().rebuiltSinceDeserialize);
    }

    [Fact]
    public void MeshesAreBuiltForCursorsTilesAndTheGridAndDrawnThroughTheEngine()
    {
        Map map = NewMap("Meshes");
        var box = new RepTile.Bounds(0, 1, 0, 2, 0, 3);

        Mesh cubeMesh = Utility.MeshUtility.Cube.GetMeshInstance(box);
        // 24 vertices, 4 per face, so each face has its own normals; 36 indices make two triangles
        // per face.
        Assert.Equal(24, cubeMesh.vertices.Length);
        Assert.Equal(36, cubeMesh.triangles.Length);
        Assert.Equal(24, cubeMesh.tangents.Length);
        // Every face's normal points the way its triangles wind.
        Vector3[] v = cubeMesh.vertices;
        int[] tri = cubeMesh.triangles;
        for (int t = 0; t < tri.Length; t += 3)
            Near(cubeMesh.normals[tri[t]], Vector3.Cross(v[tri[t + 1]] - v[tri[t]], v[tri[t + 2]] - v[tri[t]]).normalized);
        Assert.True(Utility.MeshUtility.SlicedCube.GetMesh(box).vertices.Length > 24);
        Assert.Equal(4, Utility.MeshUtility.SimplePlane.GetMesh(new Vector2(2, 2)).vertices.Length);

        // Scaled to a grid 2 wide, the unit prefab's mesh reaches x = 2.
        Mesh tileMesh = Utility.PrefabUtility.GetTileMesh(((MonoTile)monoAsset.definitions[cube]).Prefab, new Vector2(2, 1));
        Assert.Equal(24, tileMesh.vertices.Length);
        Assert.Equal(2f, tileMesh.vertices.Max(v => v.x), 4);

        // A mesh two levels down sits where its transforms put it, once.
        var nested = new GameObject("Nested");
        var inner = new GameObject("Inner");
        inner.transform.parent = nested.transform;
        inner.transform.localPosition = Vector3.right;
        var leaf = Prefab("Leaf");
        leaf.transform.parent = inner.transform;
        leaf.transform.localPosition = Vector3.up;
        Vector3[] leafMesh = Utility.PrefabUtility.GetTileMesh(nested, Vector2.one).vertices;
        // Inner's +1 on x and the leaf's +1 on y put the mesh corner at (1,1,0), with each offset
        // applied once.
        Near(new Vector3(1, 1, 0), new Vector3(leafMesh.Min(p => p.x), leafMesh.Min(p => p.y), leafMesh.Min(p => p.z)));

        // A centred tile flipped on x keeps its mesh in its own cell.
        var centred = new GameObject("Centred", typeof(MeshFilter), typeof(MeshRenderer));
        centred.GetComponent<MeshFilter>().sharedMesh = Utility.MeshUtility.Cube.GetMeshInstance(new RepTile.Bounds(-0.5f, 0.5f, 0, 1, -0.5f, 0.5f));
        // Centred on x at cell (2,0,0) and flipped, the mesh spans x 2 to 3, inside that cell.
        Vector3[] flipped = Utility.PrefabUtility.GetTileMesh(centred, Vector2.one, new PrefabAnchor(), new int3(2, 0, 0), 0, 1).vertices;
        Assert.Equal(new[] { 2f, 3f }, new[] { flipped.Min(p => p.x), flipped.Max(p => p.x) });

        // A group preview puts each tile's copy at its anchor on cells of the grid's size.
        var group = new LayeredTileObjectCollection { idMap = map.layerCollection.idMap };
        group.AddLayer(0, "Group");
        // The key byte mapped in the shared id map ties this tile to the cube definition.
        group.AddTile(0, new int3(1, 0, 0), new MonoTileObject(0, 0) { KeyByte = group.idMap.TryMapNewID(typeof(MonoTileObject), cube) });
        GameObject preview = Utility.PrefabUtility.GetGroupPreviewObject(new TileGroup(group, new IndexBounds(new int3(1, 0, 0), new int3(1, 0, 0))), new Vector2(2, 1));
        // Cell (1,0,0) on 2-unit cells begins at (2,0,0); the tile's copy sits at (3,0,1).
        Near(new Vector3(3, 0, 1), preview.transform.GetChild(0).position);

        // A corner-anchored tile turned a quarter keeps its mesh inside its own cell.
        var cornerTile = (MonoTile)monoAsset.definitions[cube];
        // Anchored at the front-left bottom corner, a quarter turn still yields a mesh from
        // (0,0,0) to (1,1,1).
        cornerTile.anchor = new PrefabAnchor((byte)HorizontalPivot.FrontLeft, (byte)VerticalPivot.Bottom);
        Mesh turned = new MonoTileObject(1, 0).GetMesh(cornerTile, map, new int3(0, 0, 0));
        Near(Vector3.zero, new Vector3(turned.vertices.Min(v => v.x), turned.vertices.Min(v => v.y), turned.vertices.Min(v => v.z)));
        Near(Vector3.one, new Vector3(turned.vertices.Max(v => v.x), turned.vertices.Max(v => v.y), turned.vertices.Max(v => v.z)));

        RepTile.Gizmos.Grid.Render(map, new Vector3(0, 50, 0));
        RepTile.Gizmos.SlicedCursor.Render(new int3(0, 0, 0), new int3(2, 0, 2), map);
        RepTile.Gizmos.RenderMeshCursor(tileMesh, Vector3.zero, Vector3.one, 90, map);
        // The grid, the sliced cursor and the mesh cursor together make five DrawMeshNow calls;
        // the mesh cursor sets its own material pass.
        Assert.Equal(5, Engine.Recorded.Count(r => r.StartsWith("Graphics.DrawMeshNow")));
        Assert.Contains("Material.SetPass rt_MeshCursorMaterial", Engine.Recorded);
    }
}
