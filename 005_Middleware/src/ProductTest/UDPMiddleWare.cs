/*
 * Bundles one test run's input and output collections with a table of per-step results, and rolls
 * those results up into a single verdict.
 */
using System.Collections.Generic;
using Middleware.Base;

namespace Middleware.ProductTest
{

public class UDPMiddleWare
{
    //Test result for sub test
    public Dictionary<string,TestResult> Results{ get; set;}

    public InputCollection InputCollection{ get; set;}
    public OutputCollection OutputCollection{ get; set;}


    public int AvgFanSpeed{ get; set;}



    private string errorlog="";
    /// <summary>
    /// Values longer than 100 characters are cut to their first 100, and Instruction below is
    /// handled the same way.
    /// </summary>
    public string ErrorLog { get {return errorlog;} set{if(value.Length>100){errorlog=value[..100];}else{errorlog=value;}} }
    private string instruction="";
    public string Instruction { get {return instruction;} set{if(value.Length>100){instruction=value[..100];}else{instruction=value;}} }
    public UDPMiddleWare()
    {
        InputCollection=new InputCollection();
        OutputCollection=new OutputCollection();
        Results=new Dictionary<string,TestResult>();
    }
    /// <summary>
    /// Replaces only OutputCollection; InputCollection is kept, and every result key stays but is
    /// reset to UNKONWN.
    /// </summary>
    public void Clear()
    {
        OutputCollection=new OutputCollection();
        foreach(var key in Results.Keys){
            Results[key]= TestResult.UNKONWN;
        }
    }
    /// <summary>
    /// The first entry that is not PASS decides the result: UNKONWN or RUNNING gives RUNNING, and
    /// FAIL gives FAIL. An empty table gives PASS.
    /// </summary>
    public TestResult AllTestResult(){
        foreach(var KeyValue in Results){
            if(KeyValue.Value==TestResult.UNKONWN||
                KeyValue.Value==TestResult.RUNNING)
            {
                return TestResult.RUNNING;
            }else if(KeyValue.Value==TestResult.FAIL)
            {
                return TestResult.FAIL;
            }
        }
        return TestResult.PASS;
    }
}
}
