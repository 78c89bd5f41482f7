using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// DES扩展加解密异常
    /// </summary>
    public class DESEncryptException : System.ApplicationException
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="msg">异常信息</param>
        public DESEncryptException(string msg) : base(msg)
        {
        }

    }

    /// <summary>
    /// DES加解密工具类
    /// </summary>
    public class DESEncryptHelper
    {
        private static string fKey = "<DES_KEY>";
        private static RandomNumberGenerator rand = new RNGCryptoServiceProvider();

        /// <summary>
        /// 加密字节数组
        /// </summary>
        /// <param name="inputByteArray">带加密的字节数组</param>
        /// <returns></returns>
        public static Stream Encrypt(byte[] inputByteArray)
        {
            return Encrypt(inputByteArray, fKey);
        }

        public static string Encrypt(string Text)
        {
            return DESEncryptHelper.Encrypt(Text, DESEncryptHelper.fKey);
        }

        /// <summary>
        /// 方法数据加密方法
        /// </summary>
        /// <param name="Text">输入数据</param>
        /// <param name="sKey">密钥</param>
        /// <returns></returns>
        public static string Encrypt(string Text, string sKey)
        {
            try
            {
                string outstr = Text;
                DESCryptoServiceProvider cryptoServiceProvider = new DESCryptoServiceProvider();
                try
                {
                    byte[] bytes = Encoding.Default.GetBytes(Text);
                    cryptoServiceProvider.Key = Encoding.ASCII.GetBytes(FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8));
                    cryptoServiceProvider.IV = Encoding.ASCII.GetBytes(FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8));
                    MemoryStream memoryStream = new MemoryStream();
                    try
                    {
                        CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, cryptoServiceProvider.CreateEncryptor(), CryptoStreamMode.Write);
                        try
                        {
                            cryptoStream.Write(bytes, 0, bytes.Length);
                            cryptoStream.FlushFinalBlock();
                            StringBuilder stringBuilder = new StringBuilder();
                            try
                            {
                                foreach (byte num in memoryStream.ToArray())
                                    stringBuilder.AppendFormat("{0:X2}", (object)num);
                                outstr = stringBuilder.ToString();
                            }
                            finally
                            {
                                stringBuilder = (StringBuilder)null;
                            }
                        }
                        finally
                        {
                            cryptoStream.Close();
                            cryptoStream.Dispose();
                        }
                    }
                    finally
                    {
                        memoryStream.Close();
                        memoryStream.Dispose();
                    }
                }
                finally
                {
                    cryptoServiceProvider.Clear();
                    cryptoServiceProvider = (DESCryptoServiceProvider)null;
                }
                return outstr;
            }
            catch
            {
                return Text;
            }
        }


        public static Stream Encrypt(byte[] inputByteArray, string sKey)
        {
            var tdes = new DESCryptoServiceProvider();
            tdes.Key = Encoding.ASCII.GetBytes(FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8));
            tdes.IV = Encoding.ASCII.GetBytes(FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8));
            var ms = new MemoryStream();
            var cStream = new CryptoStream(ms, tdes.CreateEncryptor(), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();
            return ms;
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="inputByteArray">带解密的字节数组</param>
        /// <returns></returns>
        public static Stream Decrypt(byte[] inputByteArray)
        {
            return Decrypt(inputByteArray, fKey);
        }

        public static string Decrypt(string Text)
        {
            try
            {
                return Decrypt(Text, fKey);
            }
            catch
            {
                return Text;
            }
        }

        public static Stream Decrypt(byte[] inputByteArray, string sKey)
        {
            var tdes = new DESCryptoServiceProvider();
            tdes.Key = Encoding.ASCII.GetBytes(FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8));
            tdes.IV = Encoding.ASCII.GetBytes(FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8));
            var ms = new MemoryStream();
            var cStream = new CryptoStream(ms, tdes.CreateDecryptor(), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();
            return ms;
        }

        public static string Decrypt(string Text, string sKey)
        {
            string outstr = Text;
            var cryptoServiceProvider1 = new DESCryptoServiceProvider();
            try
            {
                int length = Text.Length / 2;
                byte[] buffer = new byte[length];
                for (int index = 0; index < length; ++index)
                {
                    int int32 = Convert.ToInt32(Text.Substring(index * 2, 2), 16);
                    buffer[index] = (byte)int32;
                }
                cryptoServiceProvider1.Key = Encoding.ASCII.GetBytes(FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8));
                cryptoServiceProvider1.IV = Encoding.ASCII.GetBytes(FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8));
                MemoryStream memoryStream = new MemoryStream();
                try
                {
                    CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, cryptoServiceProvider1.CreateDecryptor(), CryptoStreamMode.Write);
                    try
                    {
                        cryptoStream.Write(buffer, 0, buffer.Length);
                        cryptoStream.FlushFinalBlock();
                        outstr = Encoding.Default.GetString(memoryStream.ToArray());
                    }
                    finally
                    {
                        cryptoStream.Close();
                        cryptoStream.Dispose();
                    }
                }
                finally
                {
                    memoryStream.Close();
                    memoryStream.Dispose();
                }
            }
            finally
            {
                cryptoServiceProvider1.Clear();
                cryptoServiceProvider1 = (DESCryptoServiceProvider)null;
            }
            return outstr;
        }

        private static bool CheckByteArrays(byte[] b1, byte[] b2)
        {
            if (b1.Length == b2.Length)
            {
                for (int i = 0; i < b1.Length; ++i)
                {
                    if ((int)b1[i] != (int)b2[i])
                        return false;
                }
                return true;
            }
            else
                return false;
        }

        private const ulong FC_TAG = 18158797384510146255;
        private const int BUFFER_SIZE = 128 * 1024;

        private static SymmetricAlgorithm CreateRijndael(string password, byte[] salt)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt, "SHA256", 1000);
            SymmetricAlgorithm sma = Rijndael.Create();
            sma.KeySize = 256;
            sma.Key = pdb.GetBytes(256 / 8);
            sma.Padding = PaddingMode.PKCS7;
            return sma;
        }

        private static byte[] GenerateRandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            rand.GetBytes(bytes);
            return bytes;
        }

        public static void EncryptFile(string inFile, string outFile)
        {
            using (FileStream inFStream = new FileStream(inFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (FileStream outFStream = File.Create(outFile))
                {
                    long lSize = inFStream.Length;
                    byte[] buffer = new byte[BUFFER_SIZE];
                    int bytesRead = -1;
                    int bytesWritten = 0;
                    byte[] memo = GenerateRandomBytes(16);
                    byte[] salt = GenerateRandomBytes(16);
                    SymmetricAlgorithm sma = CreateRijndael(fKey, salt);
                    sma.IV = memo;
                    outFStream.Write(memo, 0, memo.Length);
                    outFStream.Write(salt, 0, salt.Length);
                    HashAlgorithm hasher = SHA256.Create();
                    using (CryptoStream cryptoStream = new CryptoStream(outFStream, sma.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        using (CryptoStream hashStream = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                        {
                            BinaryWriter bw = new BinaryWriter(cryptoStream);
                            bw.Write(lSize);
                            bw.Write(FC_TAG);
                            while ((bytesRead = inFStream.Read(buffer, 0, buffer.Length)) != 0)
                            {
                                cryptoStream.Write(buffer, 0, bytesRead);
                                hashStream.Write(buffer, 0, bytesRead);
                                bytesWritten += bytesRead;
                            }
                            hashStream.Flush();
                            hashStream.Close();
                            byte[] hash = hasher.Hash;
                            cryptoStream.Write(hash, 0, hash.Length);
                            cryptoStream.Flush();
                            cryptoStream.Close();
                        }
                    }
                }
            }
        }

        public static void DecryptFile(string inFile, string outFile)
        {
            using (FileStream inFStream = File.OpenRead(inFile))
            {
                using (FileStream outFStream = File.Create(outFile))
                {
                    byte[] buffer = new byte[BUFFER_SIZE];
                    int bytesRead = -1;
                    int bytesWritten = 0;
                    int bytesRemaining = 0;
                    byte[] memo = new byte[16];
                    inFStream.Read(memo, 0, 16);
                    byte[] salt = new byte[16];
                    inFStream.Read(salt, 0, 16);
                    SymmetricAlgorithm sma = CreateRijndael(fKey, salt);
                    sma.IV = memo;
                    bytesWritten = 32;//加上IV与盐的长度
                    long fileLength = -1;
                    HashAlgorithm hasher = SHA256.Create();
                    using (CryptoStream cryptoStream = new CryptoStream(inFStream, sma.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (CryptoStream hashStream = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                        {
                            BinaryReader br = new BinaryReader(cryptoStream);
                            fileLength = br.ReadInt64();
                            ulong fileCode = br.ReadUInt64();
                            if (FC_TAG != fileCode)
                            {
                                throw new DESEncryptException("文件被破坏");
                            }
                            long numReads = fileLength / BUFFER_SIZE;

                            long slack = (long)fileLength % BUFFER_SIZE;

                            for (int i = 0; i < numReads; ++i)
                            {
                                bytesRead = cryptoStream.Read(buffer, 0, buffer.Length);
                                outFStream.Write(buffer, 0, bytesRead);
                                hashStream.Write(buffer, 0, bytesRead);
                                bytesWritten += bytesRead;
                                bytesRemaining += bytesRead;
                            }

                            if (slack > 0)
                            {
                                bytesRead = cryptoStream.Read(buffer, 0, (int)slack);
                                outFStream.Write(buffer, 0, bytesRead);
                                hashStream.Write(buffer, 0, bytesRead);
                                bytesWritten += bytesRead;
                                bytesRemaining += bytesRead;
                            }

                            hashStream.Flush();
                            hashStream.Close();
                            outFStream.Flush();
                            outFStream.Close();
                            byte[] curHash = hasher.Hash;
                            byte[] oldHash = new byte[hasher.HashSize / 8];
                            bytesRead = cryptoStream.Read(oldHash, 0, oldHash.Length);
                            if ((oldHash.Length != bytesRead) || (!CheckByteArrays(oldHash, curHash)))
                            {
                                throw new DESEncryptException("文件被破坏");
                            }
                        }
                    }

                    if (bytesRemaining != fileLength)
                    {
                        throw new DESEncryptException("文件大小不匹配");
                    }
                }
            }
        }
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    struct NativeSize
    {
        private int width;
        private int height;

        public int Width { set { width = value; } }
        public int Height { set { height = value; } }
    }
}
