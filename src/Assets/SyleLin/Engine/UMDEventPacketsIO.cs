/*
 * Saves queued events to one binary file, UMD.bin, under the configured IOPath, and reads them
 * back. Save writes each event as its 4-byte length followed by its encrypted JSON bytes. Load
 * walks the same layout, decrypting and parsing each record into a UMDEvent, then calling
 * UpdateJson so its Json and Length again hold the encrypted form that Save writes. Both methods
 * do nothing when no ClientIO is configured, and both wrap any failure in
 * UMDEventPacketsIOException.
 */
using Assets.SyleLin.Engine.Interfaces;
using Assets.SyleLin.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Assets.SyleLin.Engine
{
    public class UMDEventPacketsIO : IUMDEventPacketsIO
    {
        private readonly IUMDEventPacketsQueryManagerOptions _options;

        public UMDEventPacketsIO(IUMDEventPacketsQueryManagerOptions queryOptions)
        {
            _options = queryOptions;
        }

        /// <summary>
        /// Write packages to IO file
        /// </summary>
        /// <param name="packages"></param>
        /// <exception cref="UMDEventPacketsIOException"></exception>
        public void Save(List<IUMDEvent> packages)
        {
            if (_options.ClientIO == null)
                return;
            string path = string.Format("{0}UMD.bin", _options.IOPath);

            try
            {
                // FileMode.Create truncates an existing file, so each save replaces the whole
                // stored history with the list passed in rather than appending to it.
                using (var fFile = new System.IO.FileStream(path, System.IO.FileMode.Create))
                {
                    foreach (IUMDEvent package in packages)
                    {
                        // The length prefix comes first so that Load can tell where each
                        // concatenated record ends.
                        fFile.Write(package.Length, 0, package.Length.Length);
                        fFile.Write(package.Json, 0, package.Json.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = $@"Failed to save packets history ""{path}"" with error: {ex}";
                var exception = new UMDEventPacketsIOException(message, ex);
                throw exception;
            }
        }

        /// <summary>
        /// Read packages from IO file
        /// </summary>
        /// <exception cref="UMDEventPacketsIOException"></exception>
        /// <returns></returns>
        public List<IUMDEvent> Load()
        {
            // Declared outside the try so the catch message can include it; it is still null if
            // the failure happens before the path is built.
            string path = null;
            var packages = new List<IUMDEvent>();
            try
            {
                if (_options.ClientIO == null)
                    return packages;

                path = string.Format("{0}UMD.bin", _options.IOPath);
                if (!_options.ClientIO.FileExists(path))
                    return packages;

                using (var file = new System.IO.FileStream(path, System.IO.FileMode.Open))
                {
                    var readBytes = 0;
                    // Measured once up front and used below to reject a size prefix larger than
                    // what is left in the file.
                    var streamLength = GetStreamLength(file);
                    var read = false;
                    // The loop ends when TryReadPackSize cannot read a complete 4-byte prefix,
                    // which at a clean end of file means every record has been consumed.
                    while (!read)
                    {
                        read = !TryReadPackSize(file, out var size);
                        if (read)
                            continue;
                        readBytes += sizeof(Int32);

                        var remainingBytes = streamLength - readBytes;
                        // Example: in a 100-byte file, once the first 4-byte prefix is read 96
                        // bytes remain, so a prefix of 120 throws here instead of reading past the
                        // end.
                        if (size > remainingBytes)
                        {
                            var message = $@"Requested pack size ({size}) is bigger than amount of bytes left in the stream ({remainingBytes}).";
                            throw new Exception(message);
                        }

                        var package = ReadPack(file, size);
                        if (package != null)
                        {
                            package.UpdateJson();
                            packages.Add(package);
                            readBytes += package.Json.Length;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var message = $@"Failed to load packets history from ""{path}"" with error: {ex}";
                var exception = new UMDEventPacketsIOException(message, ex);
                throw exception;
            }
            return packages;
        }

        private long GetStreamLength(Stream stream)
        {
            if (!stream.CanSeek)
                return -1;

            // Seeks to the end to learn the length, then back to the start so that reading begins
            // at the first prefix.
            stream.Seek(0, SeekOrigin.End);
            var length = stream.Position;
            stream.Seek(0, SeekOrigin.Begin);

            return length;
        }

        private bool TryReadPackSize(Stream stream, out int packSize)
        {
            packSize = 0;
            if (!stream.CanRead)
                return false;

            // Bytes are combined most significant first, matching UMDEvent.UpdateJson, so 00 00 01
            // 2C gives 0x12C = 300; it returns false if the stream ends before all four bytes are
            // read.
            var id = stream.ReadByte();
            if (id == -1)
                return false;
            packSize |= id;

            for (var idx = 0; idx < sizeof(UInt32) - 1; ++idx)
            {
                id = stream.ReadByte();
                if (id == -1)
                    return false;

                packSize <<= 8;
                packSize |= id;
            }
            
            return true;
        }

        private UMDEvent ReadPack(Stream stream, int packSize)
        {
            byte[] buffer = new byte[packSize];
            stream.Read(buffer, 0, buffer.Length);
            // The same UMDCrypt.Crypt call used when the record was encrypted is applied to the
            // stored bytes before UTF-8 decoding.
            UMDCrypt.Crypt(ref buffer);
            var json = Encoding.UTF8.GetString(buffer);
            var package = JsonUtility.FromJson<UMDEvent>(json);

            return package;
        }
    }
}
