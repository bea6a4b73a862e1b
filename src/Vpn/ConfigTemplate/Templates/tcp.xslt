<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8" />
  <xsl:template match="/config">
    <xsl:text>client&#10;dev tun&#10;proto tcp&#10;</xsl:text>
    <xsl:for-each select="ips/ip">
      <xsl:text>remote </xsl:text><xsl:value-of select="@address" /><xsl:text> 443&#10;</xsl:text>
    </xsl:for-each>
    <xsl:if test="hostname">
      <xsl:text>verify-x509-name CN=</xsl:text><xsl:value-of select="hostname" /><xsl:text>&#10;</xsl:text>
    </xsl:if>
    <xsl:text>resolv-retry infinite&#10;nobind&#10;persist-key&#10;persist-tun&#10;remote-cert-tls server&#10;auth-user-pass&#10;cipher AES-256-GCM&#10;verb 3&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
