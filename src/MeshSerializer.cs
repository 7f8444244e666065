/*
 * ReadMesh decodes the layout above in order from a byte array into a Unity Mesh. Optional blocks
 * are read only when their flag bit is set, so each block starts right after the previous one.
 */
using System.IO;
using UnityEngine;

// Mesh files (.mesh), little-endian:
//   uint16 vertexCount, uint16 indexCount, byte flags (bit0: normals, bit1: uv)
//   vertexCount * 3 float32 positions
//   [vertexCount * 3 float32 normals]   when bit0
//   [vertexCount * 2 float32 uv]        when bit1
//   indexCount uint16 triangle indices
public static class MeshSerializer
{
    public static Mesh ReadMesh(byte[] bytes)
    {
        using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
        {
            // uint16 counts cap a mesh at 65535 vertices and indices; a buffer shorter than the
            // counts say throws EndOfStreamException.
            int vertexCount = reader.ReadUInt16();
            int indexCount = reader.ReadUInt16();
            // Example: the header bytes 03 00 06 00 03 mean 3 vertices, 6 indices, and both
            // normals and uv.
            byte flags = reader.ReadByte();
            bool hasNormals = (flags & 1) != 0;

            Mesh mesh = new Mesh();
            mesh.vertices = ReadVector3s(reader, vertexCount);
            if (hasNormals)
            {
                mesh.normals = ReadVector3s(reader, vertexCount);
            }
            if ((flags & 2) != 0)
            {
                Vector2[] uv = new Vector2[vertexCount];
                for (int i = 0; i < vertexCount; i++)
                {
                    // Example: with vertexCount 4 and bit1 set, this reads 8 floats, or 32 bytes.
                    uv[i] = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                }
                mesh.uv = uv;
            }
            int[] triangles = new int[indexCount];
            for (int i = 0; i < indexCount; i++)
            {
                triangles[i] = reader.ReadUInt16();
            }
            // Triangles are set after the vertices, because Unity checks each index against the
            // current vertex count.
            mesh.triangles = triangles;

            if (!hasNormals)
            {
                // Normals come from the faces, so they can be computed only once triangles exist.
                mesh.RecalculateNormals();
            }
            mesh.RecalculateBounds();
            return mesh;
        }
    }

    private static Vector3[] ReadVector3s(BinaryReader reader, int count)
    {
        Vector3[] vectors = new Vector3[count];
        for (int i = 0; i < count; i++)
        {
            vectors[i] = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }
        return vectors;
    }
}
