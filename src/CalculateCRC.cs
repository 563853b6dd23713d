/*
 * Computes the standard reflected CRC-32 (IEEE polynomial) of a byte array or a whole file, and
 * records a running CRC after each fixed-size block. Init must run first to fill the 256-entry
 * lookup table. Both calculate methods start from kCRCSeed, fold bytes in through updateCRC block
 * by block, and pass the result to finalCRC. Each value in BlockCRCs is the running state after
 * its block, before finalCRC, so it covers everything from the start of the input and not that
 * block alone.
 */
using UnityEngine;
using System.IO;

public class CalculateCRC
{
    // definitions
    public static uint kCRCSeed = 0xFFFFFFFF;						// Initial value of the crc, i.e. the state of crc for an empty file
    private static uint kCRCIEEEGeneratorPolynomial = (0xEDB88320);	// Generating polynomial of the IEEE crc algorithm
    private uint[] crcTable;										// Lookup table for updating the crc value for an incoming byte

    // constants
    private const uint kNumBlockBufferSize = 512;							// Read this many blocks into a memory buffer

    // public methods
    public CalculateCRC()
    {
    }
    
    /// <summary>
    /// For each byte value, shifts eight times and xors in the polynomial whenever the bit shifted
    /// out is set; entry 0 never has a set bit, so it stays 0. updateCRC reads this table, so
    /// calling it before Init throws.
    /// </summary>
    public void Init()
    {
        crcTable = new uint[256];
        for (uint i = 0; i < 256; i++)
        {
            uint crcIndex = i;
            for (uint j = 0; j < 8; j++)
            {
                if ((crcIndex & 1) == 1)
                {
                    crcIndex = kCRCIEEEGeneratorPolynomial ^ (crcIndex >> 1);
                }
                else
                {
                    crcIndex = (crcIndex >> 1);
                }
            }
            crcTable[i] = crcIndex;
        }
    }

    /// <summary>
    /// Every block but the last is exactly blockSize bytes, and the last takes whatever remains.
    /// For example, 10 bytes with blockSize 4 and numBlocks 3 give lengths 4, 4 and 2 at offsets 0,
    /// 4 and 8. With numBlocks 0 nothing is read and the result is finalCRC(kCRCSeed), which is 0.
    /// </summary>
    public uint calculateCRCFromData(byte[] data, uint blockSize, uint numBlocks, out uint[] BlockCRCs)
    {
        BlockCRCs = new uint[numBlocks];
        uint crc = kCRCSeed;
        if (numBlocks == 0)
        {
            return this.finalCRC(crc);
        }
        for (uint i = 0; i < numBlocks - 1; i++)
        {
            BlockCRCs[i] = crc = this.updateCRC(crc, data, (int)(i * blockSize), (int)blockSize);
        }
        uint last_index = numBlocks - 1;
        BlockCRCs[last_index] = crc = this.updateCRC(crc, data, (int)(last_index * blockSize), (int)(data.Length - last_index * blockSize));

        return this.finalCRC(crc);
    }

    public uint calculateCRCFromFile(FileStream file, uint blockSize, uint numBlocks, out uint[] BlockCRCs)
    {
        BlockCRCs = new uint[numBlocks];
        // Each read asks for up to 512 blocks; a read shorter than the buffer is split into blocks
        // by rounding up.
        uint bufferSize = blockSize * kNumBlockBufferSize;
        byte[] data = new byte[bufferSize];
        byte[] temp = new byte[blockSize];
        uint crc = kCRCSeed;
        int total_block = 0;
        file.Seek(0, SeekOrigin.Begin);
        while (true)
        {
            int bytesRead = file.Read(data, 0, (int)bufferSize);
            if (bytesRead == 0)
            {
                break;
            }
            uint numBufferBlocks = kNumBlockBufferSize;
            uint lastBlockByteSize = 0;
            if (bytesRead < bufferSize)
            {
                // Rounds up to whole blocks: 10 bytes with blockSize 4 give (10+3)/4 = 3 blocks,
                // the last holding 10 - 2*4 = 2 bytes. An exact multiple such as 8 gives 2 blocks
                // with a full 4-byte last block.
                numBufferBlocks = (uint)(bytesRead + blockSize - 1) / blockSize;
                lastBlockByteSize = (uint)bytesRead - (numBufferBlocks - 1) * blockSize;
            }
            for (uint blockIndex = 0; blockIndex < numBufferBlocks; blockIndex++)
            {
                if (lastBlockByteSize > 0 && blockIndex == numBufferBlocks - 1)
                {
                    byte[] lastBlock = new byte[lastBlockByteSize];
                    System.Buffer.BlockCopy(data, (int)(blockIndex * blockSize), lastBlock, 0, (int)lastBlockByteSize);
                    BlockCRCs[total_block++] = crc = updateCRC(crc, lastBlock, 0, lastBlock.Length);
                    break;
                }
                System.Buffer.BlockCopy(data, (int)(blockIndex * blockSize), temp, 0, (int)blockSize);
                BlockCRCs[total_block++] = crc = updateCRC(crc, temp, 0, temp.Length);
            }
        }
        return this.finalCRC(crc);
    }

    public uint updateCRC(uint crc, byte[] buffer, int offset, int length)
    {
        for (int i = 0; i < length; i++)
        {
            // The low byte of the running crc xored with the input byte selects the table entry,
            // and the rest of crc shifts down 8 bits.
            crc = this.crcTable[(crc ^ buffer[offset + i]) & 0xFF] ^ (crc >> 8);
        }
        return crc;
    }

    public uint finalCRC(uint crc)
    {
        return crc ^ kCRCSeed;
    }
}
