/*
 * Base for format-specific readers: each one yields ping_data by enumeration and builds a ping
 * from a BinaryReader in get_ping. It also reports its primary channel and exposes Progress as a
 * 0–100 percentage that subclasses update while reading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LorroZo.Models;

namespace LorroZo.FileHandling.NativeImporters
{
    public abstract class native_sonar_log_reader : IEnumerable<ping_data>
    {
        private double _progress;

        public double Progress
        {
            get { return _progress; }
            protected set { _progress = value; }
        }

        public abstract ping_data get_ping(System.IO.BinaryReader reader);
        public abstract int getPrimaryChannel();
        public abstract IEnumerator<ping_data> GetEnumerator();

        /// <summary>
        /// Called when the whole log has been read.
        /// </summary>
        protected void close()
        {
            Progress = 100.0;
        }
        /// <summary>
        /// Lets a reader be used as a plain IEnumerable by passing through to the typed enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

    }
}
