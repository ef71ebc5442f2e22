/*
 * Holds one ID-card read. The constructor copies the reader's StringBuilder buffers into string
 * properties, setHead loads the photo file the reader writes, and IsEmpty tells whether a code or
 * name came back.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 身份证读卡结果
    /// </summary>
    public class IDCard
    {
        public string Name { get; set; }
        public string CNName { get; set; }
        public string Gender { get; set; }
        public string Nation { get; set; }
        public string NationCode { get; set; }
        public string BirthDay { get; set; }
        public string Code { get; set; }
        public string Address { get; set; }
        public string Agency { get; set; }
        public string ExpireStart { get; set; }
        public string ExpireEnd { get; set; }
        public string SAMID { get; set; }
        /// <summary>
        /// 证件照片
        /// </summary>
        public Bitmap Head { get; set; }

        public IDCard()
        { }

        /// <summary>
        /// The folk buffer goes into Nation; CNName, NationCode and SAMID are not set here.
        /// </summary>
        public IDCard(StringBuilder name, StringBuilder gender, StringBuilder folk, StringBuilder birthDay, StringBuilder code,
            StringBuilder address, StringBuilder agency, StringBuilder expireStart, StringBuilder expireEnd)
        {
            Name = name.ToString();
            Gender = gender.ToString();
            Nation = folk.ToString();
            BirthDay = birthDay.ToString();
            Code = code.ToString();
            Address = address.ToString();
            Agency = agency.ToString();
            ExpireStart = expireStart.ToString();
            ExpireEnd = expireEnd.ToString();
        }

        /// <summary>
        /// 从读卡器写出的照片文件载入照片（复制到内存，不占用文件）
        /// </summary>
        public void setHead(string path)
        {
            if (File.Exists(path))
            {
                // Copying into a new Bitmap and disposing the file-backed one releases the file,
                // which GDI+ keeps locked, so the reader can overwrite it on the next read. A
                // missing file leaves Head as it was.
                using (Bitmap image = new Bitmap(path))
                {
                    Head = new Bitmap(image);
                }
            }
        }

        public bool IsEmpty()
        {
            // A read counts as empty only when both the code and the name are missing.
            return string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name);
        }
    }
}
