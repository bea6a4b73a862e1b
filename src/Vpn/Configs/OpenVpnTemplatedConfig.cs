/*
 * Produces OpenVPN configuration text by running an XSLT template over the XML document from
 * OpenVpnXmlConfig. Read first obtains the template text and compiles it, then obtains the data
 * XML and transforms it into a string. The template is compiled anew on every Read, and no
 * transform is kept between calls.
 */
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Xsl;
using LorbeRel.Core.Errors;
using LorbeRel.Resources.Properties;
using LorbeRel.Service.Vpn.ConfigTemplate;

namespace LorbeRel.Service.Vpn.Configs
{
    using Exceptions = LorbeRel.Resources.Properties.Exceptions;
    public class OpenVpnTemplatedConfig : IOpenVpnConfig
    {
        private readonly OpenVpnXmlConfig _openVpnXmlConfig;
        /// <summary>
        /// Its Read returns XSLT stylesheet text. It is compiled before the data document is
        /// requested.
        /// </summary>
        private readonly IOpenVpnConfigTemplate _configTemplate;

        public OpenVpnTemplatedConfig(OpenVpnXmlConfig openVpnXmlConfig, IOpenVpnConfigTemplate configTemplate)
        {
            _openVpnXmlConfig = openVpnXmlConfig;
            _configTemplate = configTemplate;
        }

        public async Task<string> Read()
        {
            try
            {
                // The template is read and compiled before the data XML is built. A stylesheet
                // compile error surfaces here as XsltException.
                var transform = CreateTransform(await _configTemplate.Read());
                
                return ApplyTransform(await _openVpnXmlConfig.Read(), transform);
            }
            catch (XsltException e)
            {
                // Only XSLT errors are wrapped as LorbeRelCoreException, which is the type that
                // triggers the bundled-template fallback in OpenVpnConfig; XML parse errors in the
                // template are not wrapped this way.
                throw new LorbeRelCoreException(Exceptions.FailedToApplyXlstTransform, e);
            }
        }

        /// <summary>
        /// The XmlReader over a StringReader lets Load parse the stylesheet from memory. Both
        /// readers are disposed when the method returns, after Load has consumed them.
        /// </summary>
        private static XslCompiledTransform CreateTransform(string xsltTemplate)
        {
            using var templateReader = new StringReader(xsltTemplate);
            using var xmlReader = XmlReader.Create(templateReader);

            var transform = new XslCompiledTransform();
            transform.Load(xmlReader);

            return transform;
        }

        /// <summary>
        /// The configuration text is whatever the stylesheet's output produces, collected in memory
        /// by the StringWriter.
        /// </summary>
        private static string ApplyTransform(string configContent, XslCompiledTransform transform)
        {
            using var configReader = new StringReader(configContent);
            using var xmlReader = XmlReader.Create(configReader);
            using var writer = new StringWriter();

            // A null XsltArgumentList means the stylesheet receives no external parameters.
            // Everything it uses must come from the input XML.
            transform.Transform(xmlReader, null, writer);

            return writer.ToString();
        }
    }
}
