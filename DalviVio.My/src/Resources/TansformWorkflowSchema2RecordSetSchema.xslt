<?xml version="1.0" encoding="utf-8"?>
<!-- One REC per row of the table named RootName; every column (attribute or element) becomes an
     attribute. REC keeps a blank so that readers see its end tag. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:param name="RootName" />
  <xsl:template match="/">
    <ROOT>
      <xsl:for-each select="/*/*[local-name() = $RootName]">
        <REC>
          <xsl:for-each select="@*|*">
            <xsl:attribute name="{local-name()}"><xsl:value-of select="." /></xsl:attribute>
          </xsl:for-each>
          <xsl:text> </xsl:text>
        </REC>
      </xsl:for-each>
    </ROOT>
  </xsl:template>
</xsl:stylesheet>
