using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;

namespace AppMarket.Helpers
{
     public class IsolatedStorageExtention
    {
        private static IsolatedStorageFile iso;
        private static IsolatedStorageSettings set;
        private static IsolatedStorageExtention instance;
        private object sync = new object();
        public IsolatedStorageExtention()
        {
        }

        public static IsolatedStorageExtention Instance()
        {
            if (iso == null)
            {
                iso = IsolatedStorageFile.GetUserStoreForApplication();
                if (instance == null)
                {
                    instance = new IsolatedStorageExtention();
                }
            }
             
            return instance;
        }

        public static IsolatedStorageExtention Instance(IsolatedStorageType type)
        {
             if(type == IsolatedStorageType.File)
             {
                 if (iso == null)
                 {
                     iso = IsolatedStorageFile.GetUserStoreForApplication();
                     if (instance == null)
                     {
                         instance = new IsolatedStorageExtention();
                     }
                 } 
             }
             else
             {
                 if (set == null)
                 {
                     set = IsolatedStorageSettings.ApplicationSettings;
                     if (instance == null)
                     {
                         instance = new IsolatedStorageExtention();
                     }
                 }
             }
             return instance;
        }

        public IsolatedStorageFile GetIsolatedStorageFile()
        {
            if (iso == null)
            {
                iso = IsolatedStorageFile.GetUserStoreForApplication();
            }
            return iso;
        }

        /// <summary>
        /// 获得默认目录
        /// </summary>
        /// <returns>默认目录的名称</returns> 
        public string GetDefaultDirectory()
        {
            string[] isoPath = iso.GetDirectoryNames();
            return isoPath[0];
        }

        /// <summary>
        /// 获得默认目录下文件的名称
        /// </summary>
        /// <returns>文件名的数组</returns>
        public string[] GetFilesFromDefaultDirectory()
        {
            return iso.GetFileNames();
        }

        /// <summary>
        /// 获得主要的工作目录
        /// </summary>
        /// <returns>工作目录的名称</returns>
        public string GetStatDirectory()
        {
            if (!iso.DirectoryExists("Stat"))
            {
                iso.CreateDirectory("Stat");
                IsolatedStorageFileStream sampleData = iso.CreateFile("Stat/Sample.txt");
                try
                {
                    byte i = 0;
                    sampleData.WriteByte(i);
                    sampleData.Close();
                }
                catch (Exception)
                {
#if DEBUG
                    throw;
#endif
                }
            }
            return "Stat";
        }

        /// <summary>
        /// 获得某个目录下文件的名称，该目录可以是一个简单的目录，也可以是一个有层级的目录，不包括子目录中的文件
        /// </summary>
        /// <param name="directory">目录的名称</param>
        /// <returns>文件名的数组</returns>
        public string[] GetFilesFromDirectory(string directory)
        {
            return iso.GetFileNames(directory + @"\*");
        }

        /// <summary>
        /// 删除指定的目录
        /// </summary>
        /// <param name="directoryPath">目录名称</param>
        public void DeleteDirectory(string directoryPath)
        {
            if (iso.DirectoryExists(directoryPath))
            {
                string[] fileName = iso.GetFileNames(directoryPath + @"\*");
                string[] subDire = iso.GetDirectoryNames(directoryPath + @"\*");
                if (fileName.Length > 0)
                {
                    foreach (string file in fileName)
                    {
                        iso.DeleteFile(Path.Combine(directoryPath, file));
                    }
                }
                if (subDire.Length > 0)
                {
                    foreach (string dire in subDire)
                    {
                        this.DeleteDirectory(Path.Combine(directoryPath, dire));
                    }
                }
                iso.DeleteDirectory(directoryPath);//删除当前目录
            }
        }

        /// <summary>
        /// 在当前存储工作区中创建一个文件，所需的目录不存在时一并创建
        /// </summary>
        /// <param name="filePath">新创建的文件及其在隔离存储区的文件路径</param>
        /// <param name="fileStream">新创建的文件的流</param>
        /// <returns>是否创建成功</returns>
        public bool CreateFile(string filePath, out IsolatedStorageFileStream fileStream)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath) && !iso.FileExists(filePath))
                {
                    string dir = Path.GetDirectoryName(filePath);
                    if (!string.IsNullOrEmpty(dir) &&!iso.DirectoryExists(dir))
                    {
                        iso.CreateDirectory(dir);
                    }
                    fileStream = iso.CreateFile(filePath);
                    return true;
                }
                else
                {
                    fileStream = null;
                    return false;
                }
            }
            catch (Exception)
            {
                fileStream = null;
                return false;
            }
         }

        /// <summary>
        /// 删除指定的文件
        /// </summary>
        /// <param name="fileName">文件路径</param>
        public void DeleteFile(string fileName)
        {
            if (iso.FileExists(fileName))
            {
                iso.DeleteFile(fileName);
            }
        }

        /// <summary>
        /// 从应用程序设置中获取键值的getter
        /// </summary>
        /// <typeparam name="T"> 键值的数据类型</typeparam>
        /// <param name="key">设置的键</param>
        /// <param name="value">获取键值的变量</param>
        /// <returns> 是否获取成功</returns>
        public bool GetValueFromSet<T>(string key,out T value)
        {
            lock (this.sync)
            {
                return set.TryGetValue<T>(key, out value);
            }
        }

        /// <summary>
        /// 判断应用程序设置中是否存在键值
        /// </summary>
        /// <param name="key">键值</param>
        /// <returns>是否存在该键值</returns>
        public bool IsContainsKey(string key)
        {
            lock (this.sync)
            {
                return set.Contains(key);
            }
        }

        /// <summary>  
        /// 设置应用程序设置中键值的setter
        /// </summary>
        /// <typeparam name="T">键值对象的类型</typeparam>
        /// <param name="key">键值</param>
        /// <param name="value">键值对象</param> 
        public void SetValueToSet<T>(string key, T value)
        {
            try
            {
                lock (this.sync)
                {
                    if (!set.Contains(key))
                    {
                        set.Add(key, value);
                    }
                    else
                    {
                        set[key] = value;
                    }
                    set.Save();
                }
            }
            catch (Exception)
            {
#if DEBUG
                throw;
#endif
            }
        }

        /// <summary>
        /// 移除应用程序设置中指定的键值
        /// </summary>
        /// <param name="key">键</param>
        public void RemoveKeyFromSet(string key)
        {
            lock (this.sync)
            {
                if (set.Contains(key))
                {
                    set.Remove(key);
                    // 该方法不需要保存，因为下次写入设置时，会把改动一起保存
                }
            }
        }

        /// <summary>
        /// 从应用程序设置中移除所有的键
        /// </summary>
        public void ClearAllKey()
        {
            lock (this.sync)
            {
                if (set.Count > 0)
                {
                    set.Clear();
                    // 该方法不需要保存，因为下次写入设置时，会把改动一起保存
                }
            }
        }

        /// <summary>
        /// 从隔离存储区获得一个对象
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <param name="strFileName">文件名</param>
        /// <returns>数据内容</returns>
        public T GetDataFromIso<T>(string strFileName)
        {
            T t = default(T);

            IsolatedStorageFileStream file = null;

            try
            {
                if (iso.FileExists(strFileName))
                {
                    file = iso.OpenFile(strFileName, FileMode.Open);

                    if (file.Length == 0)
                    {
                        file.Close();
                        return t;
                    }
                    t = Helper.FromJsonTo<T>(file);
                    file.Flush();
                    file.Close();
                    file.Dispose();
                    if (t == null) return default(T);
                    return t;
                }
                else
                {
                    return t;
                }
            }
            catch (Exception)
            {
#if DEBUG
                throw;
#endif
            }
            return t;
        }

        /// <summary>
        /// 清空缓存并且重置[注：需要先创建对应的临时文件file_tmp]
        /// </summary>
        /// <param name="cacheName">缓存文件名</param>
        public void CreateNewCache(string cacheName)
        {
            try
            {
                if (iso.FileExists(cacheName))
                {
                    iso.DeleteFile(cacheName);
                }

                iso.MoveFile(cacheName + "_tmp", cacheName);
            }
            catch (Exception)
            {
            }
        }

        public void SaveImage(BitmapImage image, int btnId)
        {
            //若目录不存在，创建之
            if (!iso.DirectoryExists("TileImages"))
                iso.CreateDirectory("TileImages");
            if (iso.FileExists("TileImages/" + btnId + ".jpg"))
            {
                iso.DeleteFile("TileImages/" + btnId + ".jpg");
            }

            IsolatedStorageFileStream isostream = iso.CreateFile("TileImages/" + btnId + ".jpg");
            try
            {
                WriteableBitmap wbImage = new WriteableBitmap(image);
                wbImage.SaveJpeg(isostream, wbImage.PixelWidth, wbImage.PixelHeight, 0, 85);
                isostream.Close();
            }
            catch (Exception)
            {
            }
        }

        public BitmapImage ReadImage(int  btnId)
        {
            BitmapImage image = new BitmapImage();
            if (!iso.FileExists("TileImages/" + btnId + ".jpg"))
                return null;

            using (IsolatedStorageFileStream isostream = iso.OpenFile("TileImages/" + btnId + ".jpg", FileMode.Open, FileAccess.Read))
            {
                if (isostream.Length > 0)
                    image.SetSource(isostream);
                else
                    return null;
            }

            return image;
        }
    }
}
