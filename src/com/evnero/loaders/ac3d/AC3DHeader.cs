/*
 * Holds the four-character file type and the hexadecimal format version read from an AC3D header
 * line, exposed through read-only properties.
 */
using System;

namespace com.evnero.loaders.ac3d
{
    public class AC3DHeader
    {
        private String filetype_;
        private int version_;

        public AC3DHeader(String filetype, int version)
        {
            this.filetype_ = filetype;
            this.version_ = version;
        }
        public virtual String filetype
        {
            get
            {
                return filetype_;
            }
        }

        public virtual int version
        {
            get
            {
                return version_;
            }
        }
    }
}
