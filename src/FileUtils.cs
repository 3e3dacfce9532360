using System.Collections;
using System.IO;
using UnityEngine;

public class FileUtils : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //将键值路径下的文件进行读取
    public static string LoadFile(string path,string name)
    {
        string info="";
        // A missing or unopenable file returns null, which callers treat as no saved data; an
        // empty file returns an empty string.
        if (new FileInfo(path+"//"+name).Exists==false)
            return null;

        StreamReader sr=null;//读取文件流

        try
        {
            sr = File.OpenText(path+"//"+name);
        }
        catch (System.Exception)//读取失败，返回null
        {
            return null;
        }

        string line;
        ArrayList arrlist = new ArrayList();
        // Lines are joined without separators, so line breaks are dropped. JSON still parses.
        while ((line = sr.ReadLine())!=null)
        {
            arrlist.Add(line);//将每行数据添加到数组列表中
        }
        sr.Close();//关闭读取流
        sr.Dispose();//关闭后释放
        foreach (string ss in arrlist)
        {
            info += ss;//将所得数据写到info中，一并返回
        }
        return info;
    }

    //保存文件到键值路径中
    public static void SaveFile(string path,string name,string info)
    {
        StreamWriter sw;//写入文件流
        FileInfo t = new FileInfo(path + "//" + name);//文件路径的结合
        if (!t.Exists)//如果文件不存在
        {
            sw = t.CreateText();//创建文件
        }
        else//如果文件存在
        {
            // The file is recreated, so old content is fully replaced.
            t.Delete();//则删除文件
            sw = t.CreateText();//重新创建
        }
        // The trailing newline added here is dropped again by LoadFile.
        sw.WriteLine(info);//将info写入的数据流中
        sw.Close();//关闭写入流
        sw.Dispose();//自动释放流
    }
}
