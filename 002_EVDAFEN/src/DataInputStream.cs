/*
 * Wraps a byte array in a BinaryReader; every multi-byte number goes through ReadBigEndian, which
 * reverses the bytes on little-endian hosts before BitConverter reads them.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads the level files' binary data: numbers big-endian, a string as a 16-bit byte count and
/// UTF-8 bytes, a position as two floats.
/// </summary>
public class DataInputStream
{
	private BinaryReader _reader;

	public DataInputStream(byte[] pData)
	{
		_reader = new BinaryReader(new MemoryStream(pData));
	}

	public bool HasReachedEnd
	{
		get { return _reader.BaseStream.Position >= _reader.BaseStream.Length; }
	}

	private byte[] ReadBigEndian(int pCount)
	{
		byte[] bytes = _reader.ReadBytes(pCount);
		// A short read throws rather than decoding a partial number.
		if (bytes.Length < pCount)
		{
			throw new EndOfStreamException();
		}
		if (BitConverter.IsLittleEndian)
		{
			Array.Reverse(bytes);
		}
		return bytes;
	}

	public byte ReadByte()
	{
		return _reader.ReadByte();
	}

	public ushort ReadUInt16()
	{
		// Bytes 00 01 give 1.
		return BitConverter.ToUInt16(ReadBigEndian(2), 0);
	}

	public int ReadInt()
	{
		return BitConverter.ToInt32(ReadBigEndian(4), 0);
	}

	public float ReadFloat()
	{
		return BitConverter.ToSingle(ReadBigEndian(4), 0);
	}

	public string ReadString()
	{
		// The length counts bytes, not characters, up to 65535: 00 03 61 62 63 gives "abc".
		int length = ReadUInt16();
		byte[] bytes = _reader.ReadBytes(length);
		if (bytes.Length < length)
		{
			throw new EndOfStreamException();
		}
		return Encoding.UTF8.GetString(bytes);
	}

	public Vector2 ReadPosition()
	{
		// x is read first, then y.
		float x = ReadFloat();
		return new Vector2(x, ReadFloat());
	}

	public void Close()
	{
		_reader.Close();
	}
}
