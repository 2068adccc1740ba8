/*
 * Reads a chunked binary stream in which each chunk is a 4-byte ID, a 4-byte size and then that
 * many data bytes, with an ID of 0 marking the end. nextChunk seeks from the stored data start
 * plus size, so callers may read any amount of a chunk's data, or jump elsewhere with fseek or
 * getString, without breaking the walk to the next chunk. The other helpers decode fixed layouts
 * of little-endian floats and packed integers from the current position.
 */
using UnityEngine;

using System.IO;

/// <summary>
/// ゲーム標準Chunkリーダー：元のデータ配置を変更しない利用を保証（.NET環境依存）
/// </summary>
public class ChunkFile : BinaryReader
{
    private uint m_id;				// チャンクID
    private uint m_size;			// チャンクのサイズ
    private long m_fpos;			// チャンクデータFPOS


    public ChunkFile(Stream stream)
        :base(stream)
    {
        // A zero data position and size make the first nextChunk seek to the start of the stream.
        m_id = 0;
        m_fpos = 0L;
        m_size = 0;
    }

    /// <summary>
    /// 先頭リセット
    /// </summary>
    public void Reset()
    {
        m_id = 0;
        m_fpos = 0L;
        m_size = 0;
        BaseStream.Seek(0L, SeekOrigin.Begin);
    }


    /// <summary>
    /// チャンクIDの取得
    /// </summary>
    /// <returns>チャンクID</returns>
    public uint getID()
    {
        return m_id;
    }

    /// <summary>
    /// チャンクIDの文字列取得
    /// </summary>
    /// <returns>チャンクID文字列</returns>
    public string getIDString()
    {
        string vid = string.Empty;

        // Bytes are taken lowest first, each as one character.
        vid += (char)((m_id >> 0) & 0xff);
        vid += (char)((m_id >> 8) & 0xff);
        vid += (char)((m_id >> 16) & 0xff);
        vid += (char)((m_id >> 24) & 0xff);

        return vid;
    }

    /// <summary>
    /// チャンクサイズの取得
    /// </summary>
    /// <returns>チャンクサイズ</returns>
    public uint getSize()
    {
        return m_size;
    }

    /// <summary>
    /// チャンク内のデータをスキップ
    /// </summary>
    /// <param name="size">スキップサイズ</param>
    public void skip(int size)
    {
        // Reads and discards size bytes one at a time; zero or a negative size reads nothing.
        while ((size -= 1) >= 0)
        {
            ReadByte();
        }
    }


    /// <summary>
    /// G3Dモデルの３点座標を取得
    /// </summary>
    /// <returns>座標</returns>
    public Vector3 readG3Vertex()
    {
        Vector3 c;

        c.x = ReadSingle();
        c.y = ReadSingle();
        c.z = ReadSingle();

        return c;
    }

    /// <summary>
    /// G3Dモデルのテクスチャ座標を取得
    /// </summary>
    /// <returns>座標</returns>
    public Vector2 readG3UV()
    {
        Vector2 c;

        c.x = ReadSingle();
        c.y = ReadSingle();

        return c;
    }

    /// <summary>
    /// G3Dモデルの法線ベクトルを取得
    /// </summary>
    /// <returns>ベクトル</returns>
    public Vector3 readG3Normal()
    {
        Vector3 c;

        c.x = ReadSingle();
        c.y = ReadSingle();
        c.z = ReadSingle();

        return c;
    }

    /// <summary>
    /// G3Dモデルの色データを取得
    /// </summary>
    /// <returns>カラー値</returns>
    public Color readG3Color()
    {
        Color c;
        // Five bits per channel from the low end: r bits 0-4, g 5-9, b 10-14, a 15-19, each
        // divided by 31; for example 0x03E0 gives pure green with alpha 0.
        int cz = ReadInt32();

        c.r = (cz & 0x1f) / 31.0f;
        c.g = ((cz >> 5) & 0x1f) / 31.0f;
        c.b = ((cz >> 10) & 0x1f) / 31.0f;
        c.a = ((cz >> 15) & 0x1f) / 31.0f;

        return c;
    }

    /// <summary>
    /// 座標値形式のベクトル３値を取得
    /// </summary>
    /// <returns>”座標”形式のベクトル</returns>
    public Vector3 readVector3()
    {
        Vector3 vc;

        vc.x = ReadSingle();
        vc.y = ReadSingle();
        vc.z = ReadSingle();

        return vc;
    }

    /// <summary>
    /// 座標値を取得
    /// </summary>
    /// <returns>座標値</returns>
    public Vector3 readPosition()    // 右手系
    {
        Vector3 vc;

        vc.x = ReadSingle();
        // Y is negated, unlike readVector3, which reads the same three floats unchanged.
        vc.y = -ReadSingle();
        vc.z = ReadSingle();
        return vc;
    }
    public Vector3 readRotation()
    {
        Vector3 vc;

        vc.x = ReadSingle();
        vc.y = ReadSingle();
        vc.z = ReadSingle();
        return vc;
    }

    /// <summary>
    /// 色値を取得
    /// </summary>
    /// <returns>色値</returns>
    public Color readColor()
    {
        uint vu = ReadUInt32();

        // Bytes from lowest to highest are red, green, blue and alpha, each divided by 255.
        return new Color((vu & 0xff) / 255f, ((vu >> 8) & 0xff) / 255f, ((vu >> 16) & 0xff) / 255f, ((vu >> 24) & 0xff) / 255f);
    }
    public Color readColorf()
    {
        Color vc;

        vc.r = ReadSingle();
        vc.g = ReadSingle();
        vc.b = ReadSingle();
        vc.a = ReadSingle();

        return vc;
    }

    /// <summary>
    /// 固定小数値を取得（X32）
    /// </summary>
    /// <returns>取得座標／角度データ</returns>
    public float readFX32()
    {
        int px = ReadInt32();

        // Divides by 4096, so 6144 reads as 1.5 and -2048 as -0.5.
        return px / 4096f;
    }

    /// <summary>
    /// カレントFPOSを変更
    /// </summary>
    /// <param name="fpos">任意FPOS</param>
    public void fseek(long fpos)
    {
        BaseStream.Seek(fpos, SeekOrigin.Begin);
    }

    /// <summary>
    /// 文字列の取得
    /// </summary>
    /// <param name="fpos">文字列の位置（-1＝現在位置）</param>
    public string getString(long fpos)
    {
        // Saves the position so reading a string leaves the stream where it was.
        long backup = BaseStream.Position;
        byte cz;
        string vl = string.Empty;

        if (fpos != -1L)
        {
            BaseStream.Seek(fpos, SeekOrigin.Begin);
        }

        while(true)
        {
            cz = ReadByte();

            if (cz == 0)
            {
                break;
            }
            else
            {
                // Each byte becomes one character until a zero byte; no text encoding is applied.
                vl += (char)cz;
            }
        }

        BaseStream.Seek(backup, SeekOrigin.Begin);

        return vl;
    }

    /// <summary>
    /// チャンク情報を表示
    /// </summary>
    public void dump()
    {
        Debug.Log("Chunk id=\"" + getIDString() + "\" size=" + m_size);
    }

    /// <summary>
    /// 次のChunkを読み込む
    /// </summary>
    /// <returns>false＝次のファイルがない</returns>
    public bool nextChunk()
    {
        // バイト数確定後にシーク　次のブロックへ
        BaseStream.Seek(m_fpos + m_size, SeekOrigin.Begin);

        // IDを取得
        m_id = ReadUInt32();

        // IDが０の時ファイルの終了
        if (m_id == 0)
        {
            // On the end marker m_id becomes 0, but the size and data position keep their old
            // values.
            return false;
        }

        // サイズ
        m_size = ReadUInt32();

        // DATAの位置になった
        m_fpos = BaseStream.Position;

        // The data starts at m_fpos and runs m_size bytes; the next call seeks past it.
        return true;
    }
}
