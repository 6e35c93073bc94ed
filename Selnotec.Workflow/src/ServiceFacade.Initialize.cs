/*
 * Copies optional settings from a dynamic config object onto the facade's paging, batch, timeout
 * and input-file fields, then loads more settings from a file path in the same config. A field
 * keeps its current value when HasProperty does not report that setting in the config. Entry and
 * return are traced, with the config recorded as the method's argument.
 */
using Selnotec.My.Diagnostics;
using System.Collections.Generic;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        void Initialize(dynamic config)
        {
            const string methodName = "Initialize";
            var traceMethod = GetTrace(methodName, new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("config", config) });
            traceMethod.TraceEnter();
            // maxPageSize alone also checks for null, so a null value keeps the current limit
            // instead of reaching the int cast.
            maxPageSize = HasProperty(config, "maxPageSize") && config.maxPageSize != null
                ? (int)config.maxPageSize
                : maxPageSize;
            // These settings have no null check, so a property that is present must hold a value
            // that casts to int.
            defaultPageNumber = HasProperty(config, "defaultPageNumber") ? (int)config.defaultPageNumber : defaultPageNumber;
            defaultPageSize = HasProperty(config, "defaultPageSize") ? (int)config.defaultPageSize : defaultPageSize;
            maxBatchSize = HasProperty(config, "maxBatchSize") ? (int)config.maxBatchSize : maxBatchSize;
            operationTimeout = HasProperty(config, "operationTimeout") ? (int)config.operationTimeout : operationTimeout;
            maxInputFileSize = HasProperty(config, "maxInputFileSize") ? (int)config.maxInputFileSize : maxInputFileSize;
            maxInputFileContentSize = HasProperty(config, "maxInputFileContentSize") ? (int)config.maxInputFileContentSize : maxInputFileContentSize;
            inputFileDownloadTimeout = HasProperty(config, "inputFileDownloadTimeout") ? (int)config.inputFileDownloadTimeout : inputFileDownloadTimeout;
            inputFileAllowedFolders = HasProperty(config, "inputFileAllowedFolders") ? (string)config.inputFileAllowedFolders : inputFileAllowedFolders;
            sendFileBufferSize = HasProperty(config, "sendFileBufferSize") ? (int)config.sendFileBufferSize : sendFileBufferSize;
            inputFileAllowedHttpUrls = HasProperty(config, "inputFileAllowedHttpUrls") ? (string)config.inputFileAllowedHttpUrls : inputFileAllowedHttpUrls;
            // configFilePath is read without a HasProperty check, so the config must supply it;
            // LoadSettings runs only after every field above is assigned.
            LoadSettings((string)config.configFilePath);
            traceMethod.TraceReturn(null);
        }
    }
}
