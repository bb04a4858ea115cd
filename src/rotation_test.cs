using System.IO;
using System.Text;
using UnityEngine;

public class rotation_test : MonoBehaviour {
    public int count;
    // Start is called before the first frame update
    void Start() {
        count = 0;
    
        Debug.Log("世界坐标为：" + transform.position);
        Debug.Log("本地坐标为：" + transform.localPosition);
    }

    // Update is called once per frame
    void Update() {

     
        // The world rotation's z angle in degrees.
        Debug.Log("旋转角度为：" + transform.rotation.eulerAngles.z);
        // count cycles from 0 to 49.
        count++;
        if (count == 50) {
            count = 0;
        }
    }

    void exportCSV() {
        string csvPath = "F:\\Test.csv";
        System.IO.FileInfo fileInfo = new System.IO.FileInfo(csvPath);
        // Setting Attributes needs the file, which the first export creates below.
        if (fileInfo.Exists)
            fileInfo.Attributes = System.IO.FileAttributes.Normal;
        var t = new StreamWriter(new FileStream(csvPath, FileMode.Append, FileAccess.Write), Encoding.UTF8);
        t.Write(transform.rotation.z + "\n");
        t.Flush();
        t.Close();
    }
}
